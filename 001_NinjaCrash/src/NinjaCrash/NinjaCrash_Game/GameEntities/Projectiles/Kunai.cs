using Microsoft.Xna.Framework;
using NinjaCrash.Game.Components;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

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
    }
}
