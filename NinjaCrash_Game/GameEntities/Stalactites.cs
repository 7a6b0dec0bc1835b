/*
 * Periodically drops a stalactite from an area of cave ceiling. A timer picks the next rubble
 * time. When it fires, a point near the template position is chosen, and rubble particles and a
 * sound start there. After Rubble.Duration the particles stop and a falling stalactite body is
 * spawned. Stalactites break when they hit a platform or the ocean, or vanish once past the south
 * border.
 */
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
            // Created disabled and added to the manager in Initialize; it is enabled only while
            // rubble falls.
            _rubble = new ParticleSystem(context, template.Rubble.ParticleSystem) { Enabled = false };
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            gameEntityManager.Add(_rubble);
            QueueRubble();
            // −1 means no drop is pending; a value of 0 or more counts down to a drop.
            _timeToDrop = -1f;
            _initialized = true;
        }

        /// <summary>
        /// The next wait is Period, shifted by a random binomial value scaled by
        /// MaxPeriodDeviation.
        /// </summary>
        private void QueueRubble() { _timeToRubble = _template.Period + _random.NextBinomial() * _template.MaxPeriodDeviation; }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            if (_timeToDrop >= 0f) {
                _timeToDrop -= elapsedSeconds;
                // The drop fires once the timer passes below zero, so a Rubble.Duration of 0 drops
                // on the next frame.
                if (_timeToDrop < 0f) {
                    _rubble.Enabled = false;
                    var template = _template.Stalactite;
                    // The stalactite spawns at the chosen point plus the template's offset.
                    var stalactite = new Stalactite { Body = template.Body.CreateBody(_context.World, _position + template.SpawnPositionOffset, this) };
                    stalactite.Body.LinearVelocity = template.InitialVelocity;
                    stalactite.Body.OnCollision += (fixtureA, fixtureB, contact) => {
                        // The collision still resolves (true). The break itself is handled after
                        // the step, in the loop below.
                        stalactite.Broken |= fixtureB.Body.UserData is FloatingPlatform or Ocean;
                        return true;
                    };
                    stalactite.Renderable = _context.Scene.Add(template.Renderable, template.SceneDepth);
                    _stalactites.Add(stalactite);
                    // The rubble timer counts only while no drop is pending, and it restarts from
                    // here.
                    QueueRubble();
                }
            }
            else if ((_timeToRubble -= elapsedSeconds) <= 0f) {
                // Example: a deviation of (2, 1) with binomial values 0.5 and −0.2 shifts the
                // point by (1, −0.2).
                _position = _template.Position + _template.MaxPositionDeviation * new Vector2(_random.NextBinomial(), _random.NextBinomial());
                _rubble.Position = _position + _template.Rubble.ParticleSystem.Position;
                _rubble.Enabled = true;
                _context.Audio.Play(_template.Rubble.SoundEffect);
                _timeToDrop = _template.Rubble.Duration;
            }
            // The loop runs backwards so that RemoveAt skips nothing. A broken stalactite plays
            // its sound, while one that fell past the south border just disappears.
            for (int i = _stalactites.Count - 1; i >= 0; i--) {
                var s = _stalactites[i];
                if (s.Broken || s.Body.Position.Y > GameEntityManager.SouthBorder) {
                    if (s.Broken)
                        _context.Audio.Play(_template.Stalactite.SoundEffect);
                    s.Dispose();
                    _stalactites.RemoveAt(i);
                }
            }
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            foreach (var s in _stalactites) {
                // The renderable follows the body's position, in pixels, and its rotation.
                s.Renderable.Position = s.Body.Position * GameConstants.PixelsPerMeter;
                s.Renderable.Rotation = s.Body.Rotation;
            }
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            gameEntityManager.Remove(_rubble);
            _stalactites.ForEach(s => s.Dispose());
            _initialized = false;
        }

        private sealed class Stalactite {
            public Body Body;
            public Renderable Renderable;
            public bool Broken;

            public void Dispose() {
                Body.Dispose();
                Renderable.Dispose();
            }
        }
    }
}
