using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Game.Components;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal sealed partial class Kunai : AbstractProjectile, IProjectile
    {
        #region IGameEntity Members

        void IGameEntity.Dispose(GameEntityManager gameObjectManager)
        {
            _body.Dispose();
            _renderable.Dispose();
            _disposed = true;
        }

        #endregion

        public ProjectileType Type { get { return ProjectileType.Kunai; } }
        public Ninja Owner { get { return _owner; } }

        public void Collect() { _collected = true; }
        public bool IsCollected { get { return _collected; } }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {}
        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {}

        public bool IsDisposed { get { return _disposed; } }

        public Vector2 Position { get { return _body.Position; } }

        #region Anonymous Methods

        private void SetAsLethalToOwner() { _lethalToOwner = true; }

        #endregion

        public const string ParametersAssetName = "parameters\\kunai";
        private readonly Vector2 _position;
        private readonly Vector2 _direction;
        private KunaiParameters _parameters;
        private Body _body;
        private Renderable _renderable;
        private bool _disposed;
        private bool _collected;
        private bool _lethalToOwner;
        private bool _inert;

        public Kunai(GameContext context, Ninja owner, Vector2 position, Vector2 direction)
            : base(context, owner)
        {
            _position = position;
            _direction = direction;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = _context.Content.Load<KunaiParameters>("gameparameters#" + ParametersAssetName);
            _body = _parameters.Body.CreateBody(_context.World, _position, this);
            _body.Rotation = (float)Math.Atan2(_direction.Y, _direction.X);
            _body.LinearVelocity = _direction * _parameters.Speed;
            _body.OnCollision += body_OnCollision;
            _renderable = _context.Scene.Add(_parameters.Renderable, SceneDepth.Effects);
            _context.Timeline.AddEvent(SetAsLethalToOwner, _parameters.MinAgeToKillOwner);
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds)
        {
            if (IsOutsideWorld(_body.Position))
                _context.GameEntities.Remove(this);
            _renderable.Position = _body.Position * GameConstants.PixelsPerMeter;
            _renderable.Rotation = _body.Rotation;
        }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            object other = GetUserData(fixtureB);
            var ninja = other as Ninja;
            if (ninja != null)
            {
                if (_inert)
                    TryPickUp(ninja, PowerupType.Kunai);
                else if (CanHurt(ninja, _lethalToOwner) && ninja.TakeProjectileHit(this))
                    _context.GameEntities.Remove(this);
                return false;
            }

            var lantern = other as AbstractLantern;
            if (lantern != null)
            {
                if (_inert || !CanHurt(lantern.Owner, _lethalToOwner) || lantern.TryDestroy(_owner, this))
                    return false;
                _inert = true;
                _body.IgnoreGravity = false;
                return true;
            }

            if (other is Ocean)
                _context.GameEntities.Remove(this);
            if (fixtureB.IsSensor || other is Ocean || other is IProjectile || other is IHazard)
                return false;
            if (!_inert)
            {
                _context.Audio.Play(_parameters.ImpactSolid.SoundEffect);
                _inert = true;
                _body.IgnoreGravity = false;
            }
            return true;
        }
    }
}
