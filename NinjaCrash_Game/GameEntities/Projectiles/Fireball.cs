/*
 * Fireball. It ignores sensors, projectiles and hazards. It explodes, with an effect and a sound,
 * when it lands a hit on a ninja, meets a lantern it does not destroy, or strikes anything else
 * solid. It flies through a ninja it cannot hurt or whose hit is refused, and through a lantern it
 * cannot hurt or does destroy.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Circus;
using NinjaCrash.Game.Components;
using NinjaCrash.Templates;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal sealed partial class Fireball : AbstractProjectile, IProjectile
    {
        #region IGameEntity Members

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {}

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _body.Dispose();
            _renderable.Dispose();
            _initialized = false;
        }

        public bool IsDisposed { get { return !_initialized; } }

        #endregion

        ProjectileType IProjectile.Type { get { return ProjectileType.Fireball; } }

        public Ninja Owner { get { return _owner; } }
        public Vector2 Position { get { return _body.Position; } set { _body.Position = value; } }
        public float Orientation { get { return _body.Rotation; } }

        void IProjectile.Collect() {}
        bool IProjectile.IsCollected { get { return false; } }

        private FireballParameters _parameters;
        private bool _initialized, _exploded;

        public Fireball(GameContext context, Ninja owner, Vector2 position, Vector2 direction)
            : base(context, owner, position, direction) { }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = Load<FireballParameters>("parameters\\fireball");
            Create(_parameters.Body, _parameters.Renderable, _parameters.Speed, body_OnCollision);
            _initialized = true;
        }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            object other = GetUserData(fixtureB);
            // Every false-returning case lets the fireball carry on through.
            if (_exploded || fixtureB.IsSensor || other is IProjectile || other is IHazard
                || (other is Ninja ninja && (!CanHurt(ninja, false) || !ninja.TakeProjectileHit(this)))
                || (other is AbstractLantern lantern && (!CanHurt(lantern.Owner, false) || lantern.TryDestroy(_owner, this))))
                return false;
            // Guards against exploding more than once from several contacts.
            _exploded = true;
            _context.GameEntities.Add(new StationaryEffect(_context, _parameters.Explosion.Sprite, SceneDepth.Effects, _body.Position));
            _context.Audio.Play(_parameters.Explosion.SoundEffect);
            _context.GameEntities.Remove(this);
            return false;
        }
    }
}
