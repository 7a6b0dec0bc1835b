/*
 * A short-lived explosion hazard with a sensor body and a one-shot sprite. Initialize loads the
 * parameters, creates the body at the given position, and starts the sprite and the sound.
 * PostWorldStepUpdate later disables the body, and PreWorldStepUpdate removes the entity when the
 * animation is over. Owner and Projectile record what caused the explosion.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;
using FarseerPhysics.Dynamics;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class Explosion : IHazard, IGameEntity {
        private readonly GameContext _context;

        private bool _first;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _body.Dispose();
            _sprite.Dispose();
            _initialized = false;
        }

        public Vector2 Position {
            get {
                return _body.Position;
            }
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            // The first call after Initialize only clears _first, so the body stays enabled
            // through the next world step as well. Every later call disables it.
            if (!_first)
                _body.Enabled = false;

            _first = false;
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        HazardType IHazard.Type {
            get {
                return HazardType.Explosion;
            }
        }

        public const string ParametersAssetName = "parameters\\explosion";
        private readonly Vector2 _position;
        private ExplosionParameters _parameters;
        private Body _body;
        private SpriteInstance _sprite;

        public Explosion(GameContext context, Vector2 position, Ninja owner, IProjectile projectile) {
            _context = context;
            _position = position;
            Owner = owner;
            Projectile = projectile;
        }

        public Ninja Owner { get; }

        public IProjectile Projectile { get; }

        public float Radius => _parameters.Radius;

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _parameters = _context.Content.Load<ExplosionParameters>("gameparameters#" + ParametersAssetName);
            _body = _parameters.Body.CreateBody(_context.World, _position, this);
            // The sensor stays where it was made instead of falling.
            _body.IgnoreGravity = true;
            _body.IsSensor = true;
            _sprite = _context.Scene.Add(_parameters.Sprite, SceneDepth.Effects);
            _sprite.Position = _position * GameConstants.PixelsPerMeter;
            // Plays the sprite's current animation once, without looping, so IsAnimationFinished
            // marks the end of the explosion.
            _sprite.Play(_sprite.CurrentAnimation, false);
            _context.Audio.Play(_parameters.SoundEffect);
            _first = true;
            _initialized = true;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            // During Update the removal is queued and carried out at the next flush.
            if (_sprite.IsAnimationFinished())
                _context.GameEntities.Remove(this);
        }
    }
}
