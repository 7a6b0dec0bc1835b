using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class TenguSpirit : IWorldWrappingGameEntity, IGameEntity {
        private const string ParametersAssetName = "";
        private readonly GameContext _context;
        private readonly Ninja _owner;
        private Ninja _chaseEnemy;
        private float _fadeTimeElapsed;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        public Ninja Owner {
            get {
                return _owner;
            }
        }

        public Vector2 Position {
            get {
                return _body.Position;
            }
            set {
                _body.Position = value;
            }
        }

        private void SpawningState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_sprite.IsAnimationFinished())
                FollowOwner();
        }

        private void AttackingState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_sprite.IsAnimationFinished())
                BeginFading();
        }

        public Vector2 Velocity {
            get {
                return _body.LinearVelocity;
            }
            set {
                _body.LinearVelocity = value;
            }
        }

        void IWorldWrappingGameEntity.NotifySouthOfBorder(bool verticalWrapEnabled) {
        }

        private static partial class Animations {
            static Animations() {
                Appear = new StringId("appear");
                Hover = new StringId("hover");
                Move = new StringId("move");
                Slash = new StringId("slash");
            }
        }

        private abstract class State : TenguSpirit.IState {
        }

        private sealed class SpawningState : TenguSpirit.State {
        }

        private sealed class FollowingOwnerState : TenguSpirit.State {
        }

        private sealed class AttackingState : TenguSpirit.State {
        }

        private sealed class FadingState : TenguSpirit.State {
        }

        private sealed class ChasingState : TenguSpirit.State {
        }
    }
}
