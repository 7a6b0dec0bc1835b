/*
 * Thrown bomb. Initialize loads its parameters, creates its body and renderable and starts a
 * looping sound. On its first real collision it adds an Explosion, unless the collision is with an
 * ocean, and removes itself. Dispose frees the body, renderable and sound, and IsDisposed is true
 * until Initialize runs.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities.Projectiles
{
    internal sealed partial class Bomb : AbstractProjectile, IProjectile
    {
        #region IGameEntity Members

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _body.Dispose();
            _renderable.Dispose();
            _soundEffect.Dispose();
            _initialized = false;
        }

        public bool IsDisposed { get { return !_initialized; } }
        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {}

        #endregion

        public ProjectileType Type { get { return ProjectileType.Bomb; } }

        public Ninja Owner { get { return _owner; } }
        public Vector2 Position { get { return _body.Position; } }

        public void Collect() {}
        public bool IsCollected { get { return false; } }

        private BombParameters _parameters;
        private SoundEffectInstance _soundEffect;
        private bool _initialized, _exploded;

        public Bomb(GameContext context, Ninja owner, Vector2 position, Vector2 velocity)
            : base(context, owner, position, velocity) { }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _parameters = Load<BombParameters>("parameters\\bomb");
            Create(_parameters.Body, _parameters.Renderable, 1, body_OnCollision);
            _soundEffect = _context.Audio.Play(_parameters.SoundEffect, true);
            _initialized = true;
        }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            object other = GetUserData(fixtureB);
            // Returning false tells Farseer to ignore the contact. The bomb passes through its
            // owner, sensors, other projectiles and its owner's lanterns.
            if (_exploded || other == _owner || fixtureB.IsSensor || other is IProjectile || (other as AbstractLantern)?.Owner == _owner)
                return false;
            // The flag stops several contacts in one step from exploding it twice.
            _exploded = true;
            // Falling into the ocean removes the bomb without a blast.
            if (!(other is Ocean))
                _context.GameEntities.Add(new Explosion(_context, _body.Position, _owner, this));
            _context.GameEntities.Remove(this);
            return false;
        }
    }
}
