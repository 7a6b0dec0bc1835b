using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class DirectionalSpike : ISpike, IHazard, IGameEntity {
        private const string ParametersAssetName = "";
        private readonly GameContext _context;
        private readonly float _coefficient1;
        private readonly float _coefficient2;

        public Vector2 Normal {
            get {
                return _normal;
            }
        }

        HazardType IHazard.Type {
            get {
                return HazardType.Spikes;
            }
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            throw new NotSupportedException();
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            throw new NotSupportedException();
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            throw new NotSupportedException();
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            throw new NotSupportedException();
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            throw new NotSupportedException();
        }

        bool IGameEntity.IsDisposed {
            get {
                throw new NotSupportedException();
            }
        }
    }
}
