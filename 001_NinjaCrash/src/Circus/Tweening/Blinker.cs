using NinjaCrash.Video;

namespace NinjaCrash.Circus.Tweening
{
    public sealed class Blinker(Renderable renderable, float period)
    {
        private float _time;

        public void Update(float dt)
        {
            for (_time += dt; _time >= period; _time -= period)
                renderable.Visible = !renderable.Visible;
        }
    }
}
