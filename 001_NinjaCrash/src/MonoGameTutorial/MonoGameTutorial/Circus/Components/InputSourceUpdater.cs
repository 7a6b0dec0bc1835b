using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.Components
{
    public sealed class InputSourceUpdater : GameComponent
    {
        public InputSourceUpdater(Microsoft.Xna.Framework.Game game) : base(game) { }
    }
}
