/*
 * Fades a logo sprite in, holds it and fades it out, with timings from an asset, then raises
 * Finished once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    public sealed partial class Logo : DrawableGameComponent
    {
        private readonly string _parametersAssetName;
        private ContentManager _content;
        private LogoParameters _parameters;
        private Scene _scene;
        private Renderable _sprite;
        private float _time;

        public Logo(Microsoft.Xna.Framework.Game game, string parametersAssetName)
            : base(game)
        {
            _parametersAssetName = parametersAssetName;
        }

        public event EventHandler<Logo, EventArgs> Finished;

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _parameters = _content.Load<LogoParameters>("gameparameters#" + _parametersAssetName);
            _scene = new Scene(GraphicsDevice, _content);
            _sprite = _scene.Add(_parameters.Sprite, SceneDepth.Foreground);
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _scene.Update(elapsedSeconds);
            _time += elapsedSeconds;
            // Negative until fade-in and pause have passed, then rises to 1 over FadeOutDuration.
            float fadeOut = (_time - _parameters.FadeInDuration - _parameters.PauseDuration) / _parameters.FadeOutDuration;
            // Alpha is the smaller of fade-in and fade-out progress. For example, in 1, pause 2
            // and out 1 at 3.5 s give fadeOut 0.5 and alpha min(3.5, 0.5) = 0.5.
            _sprite.Color = new Vector4(1f, 1f, 1f, MathHelper.Clamp(Math.Min(_time / _parameters.FadeInDuration, 1f - fadeOut), 0f, 1f));
            if (fadeOut >= 1f)
            {
                Finished?.Invoke(this, EventArgs.Empty);
                // Handlers are dropped, so Finished fires only once although Update keeps running.
                Finished = null;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(new Color(_parameters.BackgroundColour));
            _scene.Draw();
        }

        protected override void UnloadContent() { _content.Dispose(); }
    }
}
