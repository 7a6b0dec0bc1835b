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
                CloudySkyTemplate.Cloud cloud = _template.Clouds[i];
                _clouds[i] = new Cloud {
                    InverseDensity = 1f / cloud.Density,
                    RespawnDelay = 0f,
                    Renderable = _context.Scene.Add(cloud.Renderable, SceneDepth.Background),
                };
                _clouds[i].Width = _clouds[i].Renderable.Size.X * cloud.Renderable.Scale.X;
                Place(_clouds[i], _random.NextFloat(-_clouds[i].Width, Scene.VirtualWidth));
            }
            _initialized = true;
        }

        // Clouds drift with the wind, lighter ones faster; one that has left the screen comes back upwind after its delay.
        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            float wind = _template.WindSpeed * GameConstants.PixelsPerMeter;
            for (int i = 0; i < _clouds.Length; i++) {
                Cloud cloud = _clouds[i];
                if (cloud.RespawnDelay > 0f) {
                    cloud.RespawnDelay -= elapsedSeconds;
                    if (cloud.RespawnDelay <= 0f)
                        Place(cloud, wind >= 0f ? -cloud.Width : Scene.VirtualWidth);
                    continue;
                }
                cloud.X += wind * cloud.InverseDensity * elapsedSeconds;
                cloud.Renderable.Position = new Vector2(cloud.X, cloud.Renderable.Position.Y);
                if (cloud.X > Scene.VirtualWidth || cloud.X < -cloud.Width) {
                    cloud.Renderable.Visible = false;
                    cloud.RespawnDelay = _template.Clouds[i].RespawnDelay;
                    if (cloud.RespawnDelay <= 0f)
                        Place(cloud, wind >= 0f ? -cloud.Width : Scene.VirtualWidth);
                }
            }
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            foreach (Cloud cloud in _clouds)
                cloud.Renderable.Dispose();
            _initialized = false;
        }

        private void Place(Cloud cloud, float x) {
            float altitude = _random.NextFloat(_template.MinimumAltitude, _template.MaximumAltitude);
            cloud.X = x;
            cloud.RespawnDelay = 0f;
            cloud.Renderable.Position = new Vector2(x, altitude * GameConstants.PixelsPerMeter);
            cloud.Renderable.Visible = true;
        }

        private sealed class Cloud {
            public float InverseDensity;
            public float RespawnDelay;
            public Renderable Renderable;
            public float Width;
            public float X;
        }
    }
}
