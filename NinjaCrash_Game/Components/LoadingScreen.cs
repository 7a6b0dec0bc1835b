/*
 * Shows a random tip while a match loads. After the first Draw, the next Update adds the match to
 * the game's components, disabled and hidden, which loads its content during that Update. It then
 * shows a blinking continue prompt; A or Start raises Continued. The background switches from the
 * wait colour to the tips colour once the prompt is shown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    public sealed partial class LoadingScreen : DrawableGameComponent
    {
        private static readonly Random _random;

        private readonly PlayerIndex _playerIndex;
        private readonly DrawableGameComponent _match;
        private ContentManager _content;
        private LoadingScreenParameters _parameters;
        private Scene _scene;
        private Renderable _loadingMessage;
        private Blinker _continuePromptBlinker;
        /// <summary>
        /// Set by Draw, so loading starts only after the tip has been drawn once.
        /// </summary>
        private bool _drawn;

        public LoadingScreen(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex, DrawableGameComponent match)
            : base(game)
        {
            _playerIndex = playerIndex;
            _match = match;
        }

        public event EventHandler<LoadingScreen, EventArgs> Continued;

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _parameters = _content.Load<LoadingScreenParameters>("gameparameters#parameters\\loadingscreen");
            _scene = new Scene(GraphicsDevice, _content);
            _scene.Add(_parameters.Tips[_random.Next(_parameters.Tips.Length)], SceneDepth.HUD);
            _loadingMessage = _scene.Add(_parameters.LoadingMessage.Renderable, SceneDepth.HUD);
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _scene.Update(elapsedSeconds);
            var input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            if (_continuePromptBlinker != null)
            {
                _continuePromptBlinker.Update(elapsedSeconds);
                if (input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start)) { Continued?.Invoke(this, EventArgs.Empty); }
            }
            else if (_drawn)
            {
                // The match stays disabled and hidden until NCGame enables it on Continued.
                _match.Enabled = _match.Visible = _loadingMessage.Visible = false;
                // XNA initialises a component added after the game has started, so the match's
                // LoadContent runs here.
                Game.Components.Add(_match);
                _continuePromptBlinker = new Blinker(_scene.Add(_parameters.ContinuePrompt.Renderable, SceneDepth.HUD), _parameters.ContinuePrompt.FlashPeriod);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The colour choice follows whether loading has finished and the prompt exists.
            GraphicsDevice.Clear(new Color(_continuePromptBlinker != null ? _parameters.TipsBackgroundColor : _parameters.WaitBackgroundColor));
            _scene.Draw();
            _drawn = true;
        }

        protected override void UnloadContent() { _content.Dispose(); }

        static LoadingScreen() { _random = new Random(); }
    }
}
