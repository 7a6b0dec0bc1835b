using Microsoft.Xna.Framework;

namespace NinjaCrash.Circus.Tweening
{
    public sealed class FloatTween
    {
        public FloatTween(float from, float to, float duration)
        {
            From = from;
            To = to;
            Duration = duration;
        }

        public float From { get; set; }

        public float To { get; set; }

        public float Duration { get; set; }

        public float Time { get; set; }

        public float Value
        {
            get { return Duration > 0f ? MathHelper.Lerp(From, To, MathHelper.Clamp(Time / Duration, 0f, 1f)) : To; }
        }

        public bool IsFinished
        {
            get { return Time >= Duration; }
        }

        public void Start()
        {
            Time = 0f;
        }

        public void Update(float dt)
        {
            Time = MathHelper.Min(Time + dt, Duration);
        }
    }
}
