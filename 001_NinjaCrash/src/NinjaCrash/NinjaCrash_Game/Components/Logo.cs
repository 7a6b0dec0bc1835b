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
        private static readonly Vector4 Transparent = new Vector4(1f, 1f, 1f, 0f);

        private readonly string _parametersAssetName;
        private ContentManager _content;
        private LogoParameters _parameters;
        private Scene _scene;
        private Renderable _sprite;
        private ColorTween _fade;
        private int _stage;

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
            _fade = new ColorTween(Transparent, Vector4.One, _parameters.FadeInDuration);
            _sprite.Color = _fade.Value;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _scene.Update(elapsedSeconds);
            _fade.Update(elapsedSeconds);
            _sprite.Color = _fade.Value;
            if (_fade.IsFinished)
            {
                switch (_stage++)
                {
                    case 0: _fade = new ColorTween(Vector4.One, Vector4.One, _parameters.PauseDuration); break;
                    case 1: _fade = new ColorTween(Vector4.One, Transparent, _parameters.FadeOutDuration); break;
                    case 2: if (Finished != null) { Finished(this, EventArgs.Empty); } break;
                }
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
