/*
 * Plays back timed key frames. Each Update advances the clock, finds the first frame later than
 * now and blends from the frame before it; before the first frame and from the last frame on, the
 * value holds at that end frame. Title-screen frames drive scale and rotation, count-down frames a
 * single value.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Parameters;
using ScaleKeyFrame = NinjaCrash.Templates.Parameters.MatchParameters.CampaignParameters.EnemyCountDownPopupParameters.CounterParameters.ScaleKeyFrame;

namespace NinjaCrash.Circus.Tweening
{
    // Title screen values: (scale x, scale y, rotation), lerped; count-down: (value, 0, 0), Hermite with the key frames' speeds.
    public sealed class KeyFrameTween
    {
        private readonly float[] _times, _speeds;
        private readonly Vector3[] _values;
        private float _time;
        private Vector3 _current;

        private KeyFrameTween(float[] times, Vector3[] values, float[] speeds)
        {
            _times = times;
            _values = values;
            _speeds = speeds;
            // Evaluating at time zero makes Value, Scale and Rotation valid right after
            // construction.
            Update(0f);
        }

        public KeyFrameTween(TitleScreenParameters.AnimationKeyFrame[] keyFrames)
            : this(keyFrames.Select(k => k.Time).ToArray(), keyFrames.Select(k => new Vector3(k.Scale, k.Rotation)).ToArray(), null)
        {
        }

        public KeyFrameTween(ScaleKeyFrame[] keyFrames)
            : this(keyFrames.Select(k => k.Time).ToArray(), keyFrames.Select(k => new Vector3(k.Value, 0f, 0f)).ToArray(), keyFrames.Select(k => k.Speed).ToArray())
        {
        }

        public float Value => _current.X;
        public Vector2 Scale => new Vector2(_current.X, _current.Y);
        public float Rotation => _current.Z;

        public void Update(float dt)
        {
            _time += dt;
            // -1 means the clock is at or past the last frame time; 0 means it is still before the
            // first.
            int next = Array.FindIndex(_times, t => t > _time);
            if (next <= 0)
            {
                _current = _values[next < 0 ? _values.Length - 1 : 0];
                return;
            }
            // E.g. frames at 1 and 3 with the clock at 1.5 give length 2 and amount 0.25.
            float length = _times[next] - _times[next - 1], amount = (_time - _times[next - 1]) / length;
            _current = _speeds == null ? Vector3.Lerp(_values[next - 1], _values[next], amount)
                : new Vector3(MathHelper.Hermite(_values[next - 1].X, _speeds[next - 1] * length, _values[next].X, _speeds[next] * length, amount), 0f, 0f);
        }
    }
}
