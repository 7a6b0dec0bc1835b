/*
 * Spinning kama. It is lethal only while its spin is at least MinAngularSpeedToKillAny, and an
 * extra effect shows while it is. Spinning slower, it can be picked up by a ninja that touches it.
 * It can hurt its own thrower only after MinAgeToKillOwner. It bounces off solids with an impact
 * sound.
 */
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal sealed partial class Kama : AbstractProjectile, IProjectile
    {
        private void SetAsLethalToOwner() { _lethalToOwner = true; }

        #region IProjectile Members

        ProjectileType IProjectile.Type { get { return ProjectileType.Kama; } }
        public Ninja Owner { get { return _owner; } }
        public Vector2 Position { get { return _body.Position; } }

        public void Collect() { _collected = true; }
        public bool IsCollected { get { return _collected; } }

        #endregion

        #region IGameEntity Members

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds)
        {
        }

        public bool IsDisposed { get { return !_initialized; } }

        #endregion

        private KamaParameters _parameters;
        private Renderable _deadlyEffect;
        private bool _lethalToOwner, _collected, _initialized;

        public Kama(GameContext context, Ninja owner, Vector2 position, Vector2 direction)
            : base(context, owner, position, direction) { }

        /// <summary>
        /// Lethality depends only on spin speed, whichever way it turns.
        /// </summary>
        private bool IsLethal => Math.Abs(_body.AngularVelocity) >= _parameters.MinAngularSpeedToKillAny;

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = Load<KamaParameters>("parameters\\kama");
            var physics = _parameters.Physics;
            Create(physics.Body, _parameters.Renderable, physics.InitialLinearSpeed, body_OnCollision);
            // The spin direction follows the throw's horizontal direction.
            _body.AngularVelocity = physics.InitialAngularSpeed * (_heading.X < 0 ? -1 : 1);
            _deadlyEffect = _context.Scene.Add(_parameters.DeadlyEffect, SceneDepth.Effects);
            _context.Audio.Play(_parameters.SoundEffects.Launch);
            // Until this fires, CanHurt is given false for the owner.
            _context.Timeline.AddEvent(SetAsLethalToOwner, _parameters.MinAgeToKillOwner);
            _initialized = true;
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds)
        {
            PreSceneDrawUpdate(elapsedSeconds);
            _deadlyEffect.Position = _renderable.Position;
            // The deadly effect follows the kama and shows while it is lethal.
            _deadlyEffect.Visible = IsLethal;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _body.Dispose();
            _renderable.Dispose();
            _deadlyEffect.Dispose();
            _initialized = false;
        }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Ninjas never collide with it physically. A slow kama is picked up, and a lethal one
            // hits anyone it can hurt.
            if (GetUserData(fixtureB) is Ninja ninja)
            {
                if (!IsLethal)
                    TryPickUp(ninja, PowerupType.Kama);
                else if (CanHurt(ninja, _lethalToOwner))
                    ninja.TakeProjectileHit(this);
                return false;
            }
            // Passes through a lantern it destroys, or any lantern of its own thrower's. Other
            // lanterns bounce it.
            if (GetUserData(fixtureB) is AbstractLantern lantern)
                return !(IsLethal && CanHurt(lantern.Owner, _lethalToOwner) && lantern.TryDestroy(_owner, this)) && lantern.Owner != _owner;
            // Anything that is not solid is passed through.
            if (!HitsSolid(fixtureB))
                return false;
            _context.Audio.Play(_parameters.SoundEffects.ImpactMisc);
            // Solids bounce it and play an impact sound.
            return true;
        }
    }
}
