/*
 * Title screen with five images layered by relative depth. The ninja and crash images are scaled
 * and rotated by key-frame tweens, and a press-start prompt blinks. The first pad found pressing
 * Start becomes PlayerIndex and StartPressed is raised.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class TitleScreen : DrawableGameComponent
    {
        private ContentManager _content;
        private Scene _scene;
        private Timeline _timeline;
        private Renderable _ninja, _crash, _pressStart;
        private KeyFrameTween _ninjaAnimation, _crashAnimation;
        private bool _drawPressStart = true;

        public TitleScreen(Microsoft.Xna.Framework.Game game) : base(game) { }

        public event EventHandler<TitleScreen, EventArgs> StartPressed;

        public PlayerIndex PlayerIndex { get; private set; }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            var parameters = _content.Load<TitleScreenParameters>("gameparameters#parameters\\titlescreen");
            _scene = new Scene(GraphicsDevice, _content);
            // Relative depths run from 0 for the background to 3 for the prompt.
            AddImage(parameters.Background.Image, Vector2.Zero, Vector2.Zero, 0);
            AddImage(parameters.Sword.Image, parameters.Sword.Position, Vector2.Zero, 1);
            _ninja = AddImage(parameters.Ninja.Image, parameters.Ninja.Position, parameters.Ninja.Origin, 2);
            _crash = AddImage(parameters.Crash.Image, parameters.Crash.Position, parameters.Crash.Origin, 2);
            _pressStart = AddImage(parameters.PressStart.Image, parameters.PressStart.Position, Vector2.Zero, 3);
            _ninjaAnimation = new KeyFrameTween(parameters.Ninja.Animation.KeyFrames);
            _crashAnimation = new KeyFrameTween(parameters.Crash.Animation.KeyFrames);
            _timeline = new Timeline();
            // The timeline toggles only a flag, which Update applies to the prompt.
            _timeline.AddEvent(ToggleDrawPressStart, parameters.PressStart.BlinkPeriod, true);
        }

        private Renderable AddImage(string image, Vector2 position, Vector2 origin, int relativeDepth)
        {
            return _scene.Add(new StaticImageTemplate { ImageAssetName = image, Position = position, Origin = origin, RelativeDepth = relativeDepth }, SceneDepth.HUD);
        }

        private static void Animate(Renderable renderable, KeyFrameTween animation, float elapsedSeconds)
        {
            animation.Update(elapsedSeconds);
            renderable.Scale = animation.Scale;
            renderable.Rotation = animation.Rotation;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeline.AddTime(elapsedSeconds);
            Animate(_ninja, _ninjaAnimation, elapsedSeconds);
            Animate(_crash, _crashAnimation, elapsedSeconds);
            _pressStart.Visible = _drawPressStart;
            foreach (var input in GamePadInputSource.All)
            {
                // Pads are checked in order, and the first pressing Start wins.
                if (input.IsButtonPressed(Buttons.Start))
                {
                    PlayerIndex = input.PlayerIndex;
                    StartPressed?.Invoke(this, EventArgs.Empty);
                    break;
                }
            }
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        private void ToggleDrawPressStart() { _drawPressStart = !_drawPressStart; }

        protected override void UnloadContent() { _content.Dispose(); }
    }
}
