using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Parameters;
using ScaleKeyFrame = NinjaCrash.Templates.Parameters.MatchParameters.CampaignParameters.EnemyCountDownPopupParameters.CounterParameters.ScaleKeyFrame;

namespace NinjaCrash.Circus.Tweening
{
    // Key frames hold (x, y, z): a float tween uses x; the title screen's frames are (scale x, scale y, rotation).
    // With speeds (the count-down's scale key frames) the segments are Hermite curves with those slopes, else straight lines.
    public sealed class KeyFrameTween
    {
        private readonly float[] _times;
        private readonly Vector3[] _values;
        private readonly float[] _speeds;
        private Vector3 _current;

        public KeyFrameTween(float[] times, float[] values)
        {
            _times = times;
            _values = new Vector3[values.Length];
            for (int i = 0; i < values.Length; i++)
                _values[i] = new Vector3(values[i], 0f, 0f);
            Start();
        }

        public KeyFrameTween(TitleScreenParameters.AnimationKeyFrame[] keyFrames)
        {
            _times = new float[keyFrames.Length];
            _values = new Vector3[keyFrames.Length];
            for (int i = 0; i < keyFrames.Length; i++)
            {
                _times[i] = keyFrames[i].Time;
                _values[i] = new Vector3(keyFrames[i].Scale, keyFrames[i].Rotation);
            }
            Start();
        }

        public KeyFrameTween(ScaleKeyFrame[] keyFrames)
        {
            _times = new float[keyFrames.Length];
            _values = new Vector3[keyFrames.Length];
            _speeds = new float[keyFrames.Length];
            for (int i = 0; i < keyFrames.Length; i++)
            {
                _times[i] = keyFrames[i].Time;
                _values[i] = new Vector3(keyFrames[i].Value, 0f, 0f);
                _speeds[i] = keyFrames[i].Speed;
            }
            Start();
        }

        public float Time { get; private set; }

        public float Duration
        {
            get { return _times[_times.Length - 1]; }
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

        public bool IsFinished
        {
            get { return Time >= Duration; }
        }

        public void Start()
        {
            Time = 0f;
            Evaluate();
        }

        public void Update(float dt)
        {
            Time = MathHelper.Min(Time + dt, Duration);
            Evaluate();
        }

        private void Evaluate()
        {
            int next = 0;
            while (next < _times.Length && _times[next] <= Time)
                next++;
            if (next == 0 || next == _times.Length)
            {
                _current = _values[next == 0 ? 0 : next - 1];
                return;
            }
            int previous = next - 1;
            float length = _times[next] - _times[previous];
            float amount = (Time - _times[previous]) / length;
            if (_speeds == null)
                _current = Vector3.Lerp(_values[previous], _values[next], amount);
            else
                _current = new Vector3(MathHelper.Hermite(_values[previous].X, _speeds[previous] * length,
                    _values[next].X, _speeds[next] * length, amount), 0f, 0f);
        }
    }
}
