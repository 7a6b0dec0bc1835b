using System;
using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class CloudySky : IGameEntity {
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

        static CloudySky() {
            _random = new Random();
        }

        private sealed class Cloud {
            public float InverseDensity;
            public float RespawnDelay;
        }
    }
}
