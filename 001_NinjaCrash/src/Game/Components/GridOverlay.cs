using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components {
    public sealed class GridOverlay : IGameComponent, IDrawable {
        int Microsoft.Xna.Framework.IDrawable.DrawOrder {
            get {
                return 0;
            }
        }

        bool Microsoft.Xna.Framework.IDrawable.Visible {
            get {
                return true;
            }
        }
    }
}
