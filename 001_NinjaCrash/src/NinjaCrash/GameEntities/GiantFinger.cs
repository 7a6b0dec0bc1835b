using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Video;
using NinjaCrash.Templates.Video;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class GiantFinger : IGameEntity
    {
        public const string ParametersAssetName = "gameparameters#parameters\\giantfinger";
        private readonly GameContext _context;
        private FingerState _state;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameObjectManager)
        {
            _watchRegionBody.Dispose();
            _fingerBody.Dispose();
            _fingerRenderable.Dispose();
            _initialized = false;
        }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        private enum FingerState
        {
            Waiting,
            Pushing,
            Retracting,
        }
    }
}
