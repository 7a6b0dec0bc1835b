using System;
using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class BatSwarm : IGameEntity {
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

        static BatSwarm() {
            _random = new Random();
        }

        private class Bat {
            public float Altitude;
            public float Speed;
            public float Age;
            public float OscillationAmplitude;
            public float OscillationPeriod;
        }
    }
}
