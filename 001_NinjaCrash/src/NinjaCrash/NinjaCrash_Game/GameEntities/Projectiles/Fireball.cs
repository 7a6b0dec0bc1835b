using Microsoft.Xna.Framework;
using NinjaCrash.Circus;
using NinjaCrash.Game.Components;
using NinjaCrash.Templates;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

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
    }
}
