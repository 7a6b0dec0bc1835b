using Microsoft.Xna.Framework;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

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
    }
}
