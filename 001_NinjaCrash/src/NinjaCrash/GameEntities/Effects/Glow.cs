using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Time;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Game.GameEntities.Hazards;

namespace NinjaCrash.Game.GameEntities.Effects
{
    internal sealed partial class Glow : IGameEntity
    {
        private readonly GameContext _context;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameObjectManager)
        {
            _renderable.Dispose();
            _initialized = false;
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        { }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }
    }
}
