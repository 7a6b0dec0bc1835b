using Microsoft.Xna.Framework;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Effects {
    internal sealed partial class Marquee : IGameEntity {
        private readonly GameContext _context;
        private readonly string _message;
        private readonly float _duration;
        private float _timeRemaining;

        private bool _disposed;

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.Dispose(GameEntityManager gameObjectManager) {
            _text.Dispose();
            _disposed = true;
        }

        public bool IsDisposed {
            get {
                return _disposed;
            }
        }
    }
}
