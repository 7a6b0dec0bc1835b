using System;
using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class Stalactites : IGameEntity {
        private readonly GameContext _context;
        private readonly ParticleSystem _rubble;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
        }

        static Stalactites() {
            _random = new Random();
        }

        private static readonly Random _random;
        private readonly StalactitesTemplate _template;
        private readonly List<Stalactite> _stalactites = new();
        private Vector2 _position;
        private float _timeToRubble;
        private float _timeToDrop;

        public Stalactites(GameContext context, StalactitesTemplate template) {
            _context = context;
            _template = template;
            _rubble = new ParticleSystem(context, template.Rubble.ParticleSystem) { Enabled = false };
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            gameEntityManager.Add(_rubble);
            QueueRubble();
            _timeToDrop = -1f;
            _initialized = true;
        }

        private void QueueRubble() { _timeToRubble = _template.Period + _random.NextBinomial() * _template.MaxPeriodDeviation; }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            if (_timeToDrop >= 0f) {
                _timeToDrop -= elapsedSeconds;
                if (_timeToDrop < 0f) {
                    _rubble.Enabled = false;
                    var template = _template.Stalactite;
                    Stalactite stalactite = new Stalactite { Body = template.Body.CreateBody(_context.World, _position + template.SpawnPositionOffset, this) };
                    stalactite.Body.LinearVelocity = template.InitialVelocity;
                    stalactite.Body.OnCollision += (fixtureA, fixtureB, contact) => {
                        stalactite.Broken |= fixtureB.Body.UserData is FloatingPlatform or Ocean;
                        return true;
                    };
                    stalactite.Renderable = _context.Scene.Add(template.Renderable, template.SceneDepth);
                    _stalactites.Add(stalactite);
                    QueueRubble();
                }
            }
            else if ((_timeToRubble -= elapsedSeconds) <= 0f) {
                _position = _template.Position + _template.MaxPositionDeviation * new Vector2(_random.NextBinomial(), _random.NextBinomial());
                _rubble.Position = _position + _template.Rubble.ParticleSystem.Position;
                _rubble.Enabled = true;
                _context.Audio.Play(_template.Rubble.SoundEffect);
                _timeToDrop = _template.Rubble.Duration;
            }
            for (int i = _stalactites.Count - 1; i >= 0; i--) {
                Stalactite stalactite = _stalactites[i];
                if (stalactite.Broken || stalactite.Body.Position.Y > GameEntityManager.SouthBorder) {
                    if (stalactite.Broken)
                        _context.Audio.Play(_template.Stalactite.SoundEffect);
                    stalactite.Body.Dispose();
                    stalactite.Renderable.Dispose();
                    _stalactites.RemoveAt(i);
                }
            }
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            foreach (Stalactite stalactite in _stalactites) {
                stalactite.Renderable.Position = stalactite.Body.Position * GameConstants.PixelsPerMeter;
                stalactite.Renderable.Rotation = stalactite.Body.Rotation;
            }
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            gameEntityManager.Remove(_rubble);
            foreach (Stalactite stalactite in _stalactites) {
                stalactite.Body.Dispose();
                stalactite.Renderable.Dispose();
            }
            _initialized = false;
        }

        private sealed class Stalactite {
            public Body Body;
            public Renderable Renderable;
            public bool Broken;
        }
    }
}
