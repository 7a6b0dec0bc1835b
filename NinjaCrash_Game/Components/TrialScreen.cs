/*
 * Trial-mode page in two variants, chosen by mode. A opens the marketplace. Closed is raised on B
 * or Start, or as soon as the game is no longer in trial mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class TrialScreen : DrawableGameComponent
    {
        private readonly PlayerIndex _playerIndex;
        private readonly TrialScreenMode _mode;
        private ContentManager _content;
        private Scene _scene;

        public TrialScreen(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex, TrialScreenMode mode)
            : base(game)
        {
            _playerIndex = playerIndex;
            _mode = mode;
        }

        public event EventHandler<TrialScreen, EventArgs> Closed;

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            var parameters = _content.Load<TrialScreenParameters>("gameparameters#parameters\\trialscreen");
            _scene = new Scene(GraphicsDevice, _content);
            Array.ForEach(_mode == TrialScreenMode.NextLevel ? parameters.NextLevelRenderables : parameters.ContinueTrialRenderables, template => _scene.Add(template, SceneDepth.HUD));
        }

        public override void Update(GameTime gameTime)
        {
            _scene.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            var input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            // Opening the marketplace does not close the page by itself.
            if (input.IsButtonPressed(Buttons.A)) { Guide.ShowMarketplace(_playerIndex); }
            // Leaving trial mode closes the page without any button.
            if (!Guide.IsTrialMode || input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Start)) { Closed?.Invoke(this, EventArgs.Empty); }
        }

        protected override void UnloadContent()
        {
            _content.Dispose();
            base.UnloadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            _scene.Draw();
        }
    }
}
