using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Business;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;
using NinjaCrash.Video.Text;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class LevelSelect : DrawableGameComponent
    {
        public LevelSelectMode Mode { get { return _mode; } }
        public PlayerIndex PlayerIndex { get { return _playerIndex; } }
        private void ToggleSelectorVisibility() { _selector.Visible = !_selector.Visible; }

        protected override void UnloadContent() { _content.Dispose(); }
    }
}
