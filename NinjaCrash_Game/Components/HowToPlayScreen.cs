/*
 * Static how-to-play page. LoadContent adds every template from one asset and records in saved
 * options that the page was viewed. Update raises Closed whenever B, Back or A is pressed on the
 * owning pad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class HowToPlayScreen : DrawableGameComponent
    {
        private readonly PlayerIndex _playerIndex;
        private ContentManager _content;
        private Scene _scene;

        public HowToPlayScreen(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
            : base(game)
        {
            _playerIndex = playerIndex;
        }

        public event EventHandler<HowToPlayScreen, EventArgs> Closed;

        public PlayerIndex PlayerIndex { get { return _playerIndex; } }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _scene = new Scene(GraphicsDevice, _content);
            Array.ForEach(_content.Load<IRenderableTemplate[]>("gameparameters#parameters\\howtoplay"), template => _scene.Add(template, SceneDepth.HUD));
            // Saved on load, so Menus hides its "new" tag on How To Play from then on.
            GameOptions.MarkHowToPlayViewed();
            GameOptions.Save();
        }

        public override void Update(GameTime gameTime)
        {
            _scene.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            var input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            if (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back) || input.IsButtonPressed(Buttons.A)) { Closed?.Invoke(this, EventArgs.Empty); }
        }

        protected override void Dispose(bool disposing)
        {
            // Content is freed only on an explicit dispose.
            if (disposing) { _content.Dispose(); }
            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }
    }
}
