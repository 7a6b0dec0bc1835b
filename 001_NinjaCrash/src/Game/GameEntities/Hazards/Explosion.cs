using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class Explosion : IHazard, IGameEntity {
        private readonly GameContext _context;

        private bool _first;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _body.Dispose();
            _sprite.Dispose();
            _initialized = false;
        }

        public Vector2 Position {
            get {
                return _body.Position;
            }
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            if (!_first)
                _body.Enabled = false;

            _first = false;
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        HazardType IHazard.Type {
            get {
                return HazardType.Explosion;
            }
        }
    }
}
