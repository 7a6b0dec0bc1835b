using Microsoft.Xna.Framework;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class NavGraphOverlay : DrawableGameComponent
    {
        public NavGraphOverlay(Microsoft.Xna.Framework.Game game, NavigationGraph navGraph, Color color)
            : base(game)
        {
            _navGraph = navGraph;
            _color = color;
        }
    }
}
