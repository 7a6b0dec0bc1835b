using Microsoft.Xna.Framework;

namespace NinjaCrash.Circus.Tweening
{
    public sealed class ColorTween
    {
        private float _time;

        public ColorTween(Vector4 fromColor, Vector4 toColor, float duration)
        {
            FromColor = fromColor;
            ToColor = toColor;
            Duration = duration;
        }

        public Vector4 FromColor { get; set; }

        public Vector4 ToColor { get; set; }

        public float Duration { get; set; }

        public Vector4 Value
        {
            get { return IsFinished ? ToColor : Vector4.Lerp(FromColor, ToColor, _time / Duration); }
        }

        public bool IsFinished
        {
            get { return _time >= Duration; }
        }

        public void Start()
        {
            _time = 0f;
        }

        public void Update(float dt)
        {
            _time += dt;
        }
    }
}
