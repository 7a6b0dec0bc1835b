/*
 * A collectable powerup that sits as a sensor circle at a fixed position and expires after a
 * random delay. Initialize schedules two timeline events. The first fires ExpireFlashDuration
 * before expiry and schedules a repeating visibility toggle; the second removes the entity.
 * Dispose cancels all three callbacks, so none can fire on a disposed powerup, however it was
 * removed.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class Powerup : Collectable, IGameEntity {
        private readonly GameContext _context;
        private readonly float _radius;

        private bool _initialized;

        /// <summary>
        /// Called by the repeating timeline event; each call flips the visibility.
        /// </summary>
        private void ToggleVisibility() {
            _renderable.Visible = !_renderable.Visible;
        }

        public string PickupMessage {
            get {
                return _parameters.MessageOnPickup;
            }
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        public Vector2 Position {
            get {
                return _sensor.Position;
            }
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        private readonly Vector2 _position;
        private readonly PowerupsParameters.PowerupParameters _parameters;
        private readonly PowerupsParameters.SpawnerParameters _spawnerParameters;
        private Renderable _renderable;
        private Body _sensor;

        public Powerup(GameContext context, PowerupType type, Vector2 position, PowerupsParameters parameters) {
            _context = context;
            Type = type;
            _position = position;
            _radius = parameters.Radius;
            _parameters = parameters.Powerups[type];
            _spawnerParameters = parameters.Spawner;
        }

        public PowerupType Type { get; }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _sensor = BodyFactory.CreateBody(_context.World, _position, this);
            FixtureFactory.AttachCircle(_radius, 0f, _sensor, Vector2.Zero, this);
            // As a sensor, the powerup lets bodies pass through while overlaps still register.
            _sensor.IsSensor = true;
            _renderable = _context.Scene.Add(_parameters.Sprite, SceneDepth.Effects);
            _renderable.Position = _position * GameConstants.PixelsPerMeter;
            // Example: an expire delay of 10 s with a 3 s flash duration starts flashing at 7 s.
            float expireDelay = Random.Shared.NextFloat(_spawnerParameters.MinExpireDelay, _spawnerParameters.MaxExpireDelay);
            _context.Timeline.AddEvent(StartFlashing, expireDelay - _spawnerParameters.ExpireFlashDuration);
            _context.Timeline.AddEvent(Expire, expireDelay);
            _initialized = true;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _context.Timeline.CancelAll(StartFlashing);
            _context.Timeline.CancelAll(ToggleVisibility);
            _context.Timeline.CancelAll(Expire);
            _sensor.Dispose();
            _renderable.Dispose();
            _initialized = false;
        }

        private void StartFlashing() { _context.Timeline.AddEvent(ToggleVisibility, _spawnerParameters.ExpireFlashPeriod, true); }

        private void Expire() { _context.GameEntities.Remove(this); }
    }
}
