using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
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
        private readonly Vector2 _position, _direction;
        private KunaiParameters _parameters;
        private Body _body;
        private Renderable _renderable;
        private bool _disposed, _collected, _lethalToOwner, _inert;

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

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) { Follow(_body, _renderable); }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            var ninja = GetUserData(fixtureB) as Ninja;
            var lantern = GetUserData(fixtureB) as AbstractLantern;
            if (ninja != null)
            {
                if (_inert)
                    TryPickUp(ninja, PowerupType.Kunai);
                else if (CanHurt(ninja, _lethalToOwner) && ninja.TakeProjectileHit(this))
                    _context.GameEntities.Remove(this);
                return false;
            }
            if (lantern != null ? _inert || !CanHurt(lantern.Owner, _lethalToOwner) || lantern.TryDestroy(_owner, this) : !HitsSolid(fixtureB))
                return false;
            if (!_inert && lantern == null)
                _context.Audio.Play(_parameters.ImpactSolid.SoundEffect);
            _inert = true;
            _body.IgnoreGravity = false;
            return true;
        }
    }
}
