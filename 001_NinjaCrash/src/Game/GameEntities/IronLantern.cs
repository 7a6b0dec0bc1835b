using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.GameEntities {
    internal sealed class IronLantern : AbstractLantern {
        private int _hitPoints;

        public int HitPoints {
            get {
                return _hitPoints;
            }
        }
    }
}
