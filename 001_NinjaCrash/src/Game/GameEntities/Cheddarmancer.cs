using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class Cheddarmancer : IGameEntity {
        private readonly GameContext _context;
        private FloatingPlatform _platform;
        private Ninja _ninja;
        private float _runSpeed;
        private bool _endShooting;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        private int SpriteDirection { get; set; }

        private void PanickingState_TryThrowFireball() {
            if (TryThrowFireball()) {
                SetState_ThrowingFireballs();
                return;
            }

            PanickingState_Panic();
        }

        private void ThrowingFireballsState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_endShooting && _sprite.IsAnimationFinished())
                SetState_Panicking();
        }

        private void ThrowingFireballsState_TryThrowFireball() {
            if (!TryThrowFireball())
                SetState_Panicking();
        }

        private abstract class State {
        }

        private sealed class WaitingState : Cheddarmancer.State {
        }

        private sealed class PanickingState : Cheddarmancer.State {
        }

        private sealed class BuildingLanternsState : Cheddarmancer.State {
        }

        private sealed class ThrowingFireballsState : Cheddarmancer.State {
        }

        private class AerialFightingState : Cheddarmancer.State {
        }
    }
}
