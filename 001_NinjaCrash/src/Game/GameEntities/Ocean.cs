using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.GameEntities {
    internal sealed class Ocean : IGameEntity {
        private const int PixelHPosOffset = 1;

        private readonly GameContext _context;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        private struct Oscillation {
            public float MaximumDeviation;
            public float Frequency;
            public float ElapsedIntervals;
        }
    }
}
