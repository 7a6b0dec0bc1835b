using Microsoft.Xna.Framework;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video.Graphics;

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
    }
}
