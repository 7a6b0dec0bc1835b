/*
 * An immutable value holding a ninja's state, its lantern count, and whether it was falling, all
 * fixed at construction and read back through getters.
 */
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.GameEntities {
    internal struct NinjaStateSnapshot {
        private readonly NinjaState _state;
        private readonly int _lanternCount;
        private readonly bool _falling;

        public NinjaStateSnapshot(NinjaState state, int lanternCount, bool falling) {
            _state = state;
            _lanternCount = lanternCount;
            _falling = falling;
        }

        public NinjaState State {
            get {
                return _state;
            }
        }

        public int LanternCount {
            get {
                return _lanternCount;
            }
        }

        public bool Falling {
            get {
                return _falling;
            }
        }
    }
}
