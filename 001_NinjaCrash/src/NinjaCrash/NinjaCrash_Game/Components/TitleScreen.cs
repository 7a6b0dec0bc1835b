using Microsoft.Xna.Framework;
using NinjaCrash.Business;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class TitleScreen : DrawableGameComponent
    {
        private void ToggleDrawPressStart() { _drawPressStart = !_drawPressStart; }

        protected override void UnloadContent() { _content.Dispose(); }
    }
}
