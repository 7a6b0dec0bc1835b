using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Business;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;
using NinjaCrash.Video.Text;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class HowToPlayScreen : DrawableGameComponent
    {
        public PlayerIndex PlayerIndex { get { return _playerIndex; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { _content.Dispose(); }
            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }
    }
}
