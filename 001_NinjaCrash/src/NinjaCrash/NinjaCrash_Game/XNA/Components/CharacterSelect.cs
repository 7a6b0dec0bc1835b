using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class CharacterSelect : DrawableGameComponent
    {
        protected override void UnloadContent() { _content.Dispose(); }

        public bool Teams { get { return _teams; } }

        private void TogglePromptVisibility() { _promptRenderable.Visible = !_promptRenderable.Visible; }
    }
}
