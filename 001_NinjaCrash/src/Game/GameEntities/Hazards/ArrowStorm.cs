using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class ArrowStorm : IGameEntity {
        private readonly GameContext _context;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        private static partial class Animations {
            static Animations() {
                Default = new StringId("default");
                Breaking = new StringId("break");
            }
        }
    }
}
