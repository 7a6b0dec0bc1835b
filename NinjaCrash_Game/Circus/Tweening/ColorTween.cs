/*
 * Blends linearly from one colour to another as Update feeds in time, holding the target colour
 * once the duration has passed; FromColor may be changed at any point.
 */
using Microsoft.Xna.Framework;

namespace NinjaCrash.Circus.Tweening
{
    public sealed class ColorTween
    {
        private readonly Vector4 _toColor;
        private readonly float _duration;
        private float _time;

        public ColorTween(Vector4 fromColor, Vector4 toColor, float duration)
        {
            FromColor = fromColor;
            _toColor = toColor;
            _duration = duration;
        }

        public Vector4 FromColor { get; set; }
        public Vector4 ToColor => _toColor;
        /// <summary>
        /// E.g. duration 2 and time 0.5 give a point a quarter of the way.
        /// </summary>
        public Vector4 Value => _time >= _duration ? _toColor : Vector4.Lerp(FromColor, _toColor, _time / _duration);

        public void Update(float dt) => _time += dt;
    }
}
