/*
 * Drifts background clouds sideways with the level's wind. Each cloud gets a random height and
 * starting x at Initialize. Every frame it moves at the wind speed divided by its density, and
 * once fully off screen it hides, waits its respawn delay, and reappears at the upwind edge.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class CloudySky : IGameEntity {
        private readonly GameContext _context;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        static CloudySky() {
            _random = new Random();
        }

        private static readonly Random _random;
        private readonly CloudySkyTemplate _template;
        private Cloud[] _clouds;

        public CloudySky(GameContext context, CloudySkyTemplate template) {
            _context = context;
            _template = template;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _clouds = new Cloud[_template.Clouds.Length];
            for (int i = 0; i < _clouds.Length; i++) {
                var t = _template.Clouds[i];
                // Stored as 1 / density so each frame can multiply. For example, density 4 with a
                // 2 m/s wind gives 2 × 64 × 0.25 = 32 px/s.
                var cloud = _clouds[i] = new Cloud { InverseDensity = 1f / t.Density, Renderable = _context.Scene.Add(t.Renderable, SceneDepth.Background) };
                // The cloud's on-screen width in scene pixels, used as the off-screen margin.
                cloud.Width = cloud.Renderable.Size.X * t.Renderable.Scale.X;
                // Clouds start anywhere from just off the left edge to the right edge, so they are
                // spread out from the first frame.
                Place(cloud, _random.NextFloat(-cloud.Width, Scene.VirtualWidth));
            }
            _initialized = true;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            float wind = _template.WindSpeed * GameConstants.PixelsPerMeter;
            for (int i = 0; i < _clouds.Length; i++) {
                var cloud = _clouds[i];
                if (cloud.RespawnDelay <= 0f) {
                    cloud.Renderable.Position += new Vector2(wind * cloud.InverseDensity * elapsedSeconds, 0f);
                    float x = cloud.Renderable.Position.X;
                    // A cloud counts as on screen while x lies between −width and VirtualWidth.
                    if (x <= Scene.VirtualWidth && x >= -cloud.Width)
                        continue;
                    cloud.Renderable.Visible = false;
                    cloud.RespawnDelay = _template.Clouds[i].RespawnDelay;
                }
                else
                    cloud.RespawnDelay -= elapsedSeconds;
                // This check covers both branches, so a zero respawn delay re-places the cloud in
                // the same frame it left. With wind to the right it re-enters just left of the
                // screen; otherwise it re-enters at the right edge.
                if (cloud.RespawnDelay <= 0f)
                    Place(cloud, wind >= 0f ? -cloud.Width : Scene.VirtualWidth);
            }
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            Array.ForEach(_clouds, c => c.Renderable.Dispose());
            _initialized = false;
        }

        private void Place(Cloud cloud, float x) {
            // Altitudes are given in meters and converted to pixels.
            cloud.Renderable.Position = new Vector2(x, _random.NextFloat(_template.MinimumAltitude, _template.MaximumAltitude) * GameConstants.PixelsPerMeter);
            cloud.Renderable.Visible = true;
        }

        private sealed class Cloud {
            public float InverseDensity;
            public float RespawnDelay;
            public Renderable Renderable;
            public float Width;
        }
    }
}
