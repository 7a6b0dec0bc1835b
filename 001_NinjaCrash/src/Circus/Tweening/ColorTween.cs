using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Circus.Tweening
{
    public sealed class ColorTween
    {
        public ColorTween(Vector4 fromColor, Vector4 toColor, float duration)
        {
            FromColor = fromColor;
            ToColor = toColor;
            Duration = duration;
        }

        public ColorTween(CutsceneParameters.FadeParameters fade)
            : this(fade.FromColor, fade.ToColor, fade.Duration)
        {
        }

        public Vector4 FromColor { get; set; }

        public Vector4 ToColor { get; set; }

        public float Duration { get; set; }

        public float Time { get; set; }

        public Vector4 Value
        {
            get { return Duration > 0f ? Vector4.Lerp(FromColor, ToColor, MathHelper.Clamp(Time / Duration, 0f, 1f)) : ToColor; }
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
