/*
 * Thrown kunai. It flies until it hits a solid or a lantern that survives, then becomes inert,
 * falls under gravity and can be picked up by a touching ninja. While live it hits ninjas it can
 * hurt and is removed after a successful hit. Its thrower becomes a valid target after
 * MinAgeToKillOwner.
 */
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

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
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

        private void SetAsLethalToOwner() { _lethalToOwner = true; }

        private KunaiParameters _parameters;
        private bool _disposed, _collected, _lethalToOwner, _inert;

        public Kunai(GameContext context, Ninja owner, Vector2 position, Vector2 direction)
            : base(context, owner, position, direction) { }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = Load<KunaiParameters>("parameters\\kunai");
            Create(_parameters.Body, _parameters.Renderable, _parameters.Speed, body_OnCollision);
            _context.Timeline.AddEvent(SetAsLethalToOwner, _parameters.MinAgeToKillOwner);
        }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Looked up before the ninja test, but used only for non-ninja contacts.
            var lantern = GetUserData(fixtureB) as AbstractLantern;
            if (GetUserData(fixtureB) is Ninja ninja)
            {
                // Touching an inert kunai tries a pick-up; a live one passes through ninjas
                // whatever happens.
                if (_inert)
                    TryPickUp(ninja, PowerupType.Kunai);
                else if (CanHurt(ninja, _lethalToOwner) && ninja.TakeProjectileHit(this))
                    _context.GameEntities.Remove(this);
                return false;
            }
            // Lanterns are passed through when the kunai is inert, cannot hurt the owner, or
            // destroys them. Non-lantern contacts are passed through unless solid.
            if (lantern != null ? _inert || !CanHurt(lantern.Owner, _lethalToOwner) || lantern.TryDestroy(_owner, this) : !HitsSolid(fixtureB))
                return false;
            // The impact sound plays only on the first solid hit, not on later bounces or lantern
            // blocks.
            if (!_inert && lantern == null)
                _context.Audio.Play(_parameters.ImpactSolid.SoundEffect);
            _inert = true;
            // From here the kunai falls under gravity.
            _body.IgnoreGravity = false;
            return true;
        }
    }
}
