/*
 * Toggles a renderable's visibility once per elapsed period, carrying leftover time so the rhythm
 * holds across uneven frame lengths.
 */
using NinjaCrash.Video;

namespace NinjaCrash.Circus.Tweening
{
    public sealed class Blinker
    {
        private readonly Renderable _renderable;
        private readonly float _period;
        private float _time;

        public Blinker(Renderable renderable, float period)
        {
            _renderable = renderable;
            _period = period;
        }

        public void Update(float dt)
        {
            // A long step toggles more than once; e.g. period 0.2 and dt 0.5 toggle twice and keep
            // 0.1.
            for (_time += dt; _time >= _period; _time -= _period)
                _renderable.Visible = !_renderable.Visible;
        }
    }
}
