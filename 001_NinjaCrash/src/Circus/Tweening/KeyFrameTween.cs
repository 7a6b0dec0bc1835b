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
        private readonly float[] _times;
        private readonly Vector3[] _values;
        private readonly float[] _speeds;
        private float _time;
        private Vector3 _current;

        public KeyFrameTween(TitleScreenParameters.AnimationKeyFrame[] keyFrames)
        {
            _times = keyFrames.Select(k => k.Time).ToArray();
            _values = keyFrames.Select(k => new Vector3(k.Scale, k.Rotation)).ToArray();
            Update(0f);
        }

        public KeyFrameTween(ScaleKeyFrame[] keyFrames)
        {
            _times = keyFrames.Select(k => k.Time).ToArray();
            _values = keyFrames.Select(k => new Vector3(k.Value, 0f, 0f)).ToArray();
            _speeds = keyFrames.Select(k => k.Speed).ToArray();
            Update(0f);
        }

        public float Value
        {
            get { return _current.X; }
        }

        public Vector2 Scale
        {
            get { return new Vector2(_current.X, _current.Y); }
        }

        public float Rotation
        {
            get { return _current.Z; }
        }

        public void Update(float dt)
        {
            _time += dt;
            int next = Array.FindIndex(_times, t => t > _time);
            if (next <= 0)
            {
                _current = _values[next < 0 ? _values.Length - 1 : 0];
                return;
            }
            float length = _times[next] - _times[next - 1];
            float amount = (_time - _times[next - 1]) / length;
            _current = _speeds == null ? Vector3.Lerp(_values[next - 1], _values[next], amount)
                : new Vector3(MathHelper.Hermite(_values[next - 1].X, _speeds[next - 1] * length, _values[next].X, _speeds[next] * length, amount), 0f, 0f);
        }
    }
}
