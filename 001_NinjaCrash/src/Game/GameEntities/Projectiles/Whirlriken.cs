using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Projectiles {
    internal sealed partial class Whirlriken : AbstractProjectile, IProjectile, IGameEntity {
        public const string ParametersAssetName = "";
        private int _direction;
        private float _time;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameObjectManager) {
            _body.Dispose();
            _sprite.Dispose();
            _soundEffect.Dispose();
            _initialized = false;
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        ProjectileType IProjectile.Type {
            get {
                return ProjectileType.Whirlriken;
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
        }

        private abstract class LethalState : Whirlriken.IState {
        }

        private sealed class LaunchingState : Whirlriken.LethalState {
        }

        private sealed class OrbitingState : Whirlriken.LethalState {
        }

        private sealed class ReleasedState : Whirlriken.LethalState {
        }

        private sealed class InertState : Whirlriken.IState {
        }

        private sealed class CollectedState : Whirlriken.IState {
        }
    }
}
