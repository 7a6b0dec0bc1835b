using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.Gui;
using NinjaCrash.Settings;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class Menus : DrawableGameComponent
    {
        private void multiplayerGameTypeMenu_SelectionCancelled(Menu sender, EventArgs e)
        {
            _multiplayerGameTypeMenu.Hide();
            GoToMainMenu();
        }

        private void HideMainMenu() { _mainMenu.Hide(); }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }
    }
}
