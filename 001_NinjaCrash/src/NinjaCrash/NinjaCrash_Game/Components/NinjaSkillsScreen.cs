using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Business;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;
using NinjaCrash.Video.Text;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class NinjaSkillsScreen : DrawableGameComponent
    {
        private void ToggleSelectorVisibility() { _selector.Visible = !_selector.Visible; }

        protected override void UnloadContent()
        {
            _scene.Clear();
            _content.Dispose();
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }
    }
}
