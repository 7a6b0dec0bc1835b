using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class Powerup : Collectable, IGameEntity {
        private readonly GameContext _context;
        private readonly float _radius;

        private bool _initialized;

        private void ToggleVisibility() {
            _renderable.Visible = !_renderable.Visible;
        }

        public string PickupMessage {
            get {
                return _parameters.MessageOnPickup;
            }
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        public Vector2 Position {
            get {
                return _sensor.Position;
            }
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }
    }
}
