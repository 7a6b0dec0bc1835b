using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class Spikes : IHazard, IGameEntity {
        private readonly GameContext _context;

        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameObjectManager) {
            _body.Dispose();
            _renderable.Dispose();
            _initialized = false;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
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
                return HazardType.Spikes;
            }
        }
    }
}
