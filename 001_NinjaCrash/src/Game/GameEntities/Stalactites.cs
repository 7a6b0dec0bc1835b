using System;
using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class Stalactites : IGameEntity {
        private readonly GameContext _context;
        private readonly ParticleSystem _rubble;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
        }

        static Stalactites() {
            _random = new Random();
        }
    }
}
