using Microsoft.Xna.Framework;

namespace NinjaCrash.Circus.Tweening
{
    public sealed class ColorTween(Vector4 fromColor, Vector4 toColor, float duration)
    {
        private float _time;

        public Vector4 FromColor { get; set; } = fromColor;
        public Vector4 ToColor => toColor;
        public Vector4 Value => _time >= duration ? toColor : Vector4.Lerp(FromColor, toColor, _time / duration);

        public void Update(float dt) => _time += dt;
    }
}
