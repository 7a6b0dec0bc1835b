/*
 * Base class for scripted scenes. LoadContent loads a named parameter asset, adds its backgrounds,
 * foregrounds and a full-screen fade overlay, and schedules fades, music and the finish on a
 * Timeline that subclasses add further events to. Update advances the timeline, then applies each
 * renderable's velocity and opacity rate from _motions and updates the fade. Start, A or B on the
 * owning pad finish at once. Finished is raised only once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal abstract partial class Cutscene : DrawableGameComponent
    {
        private readonly string _parametersAssetName;
        private readonly PlayerIndex _playerIndex;
        // Velocity (pixels/s) in x, y; opacity change/s in z.
        private readonly Dictionary<Renderable, Vector3> _motions = new Dictionary<Renderable, Vector3>();
        protected ContentManager _content;
        protected Scene _scene;
        protected Timeline _timeline;
        protected Audio _audio;
        protected CutsceneParameters _parameters;
        private ColorTween _fade;
        private Renderable _fadeOverlay;
        /// <summary>
        /// _disposed is set only by Dispose(true); subclasses read it through IsDisposed.
        /// </summary>
        private bool _finished, _disposed;

        public event NinjaCrash.EventHandler<Cutscene, EventArgs> Finished;

        protected Cutscene(Microsoft.Xna.Framework.Game game, string parametersAssetName, PlayerIndex playerIndex)
            : base(game)
        {
            _parametersAssetName = parametersAssetName;
            _playerIndex = playerIndex;
        }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _audio = (Audio)Game.Services.GetService(typeof(Audio));
            _scene = new Scene(GraphicsDevice, _content);
            _timeline = new Timeline();
            _parameters = _content.Load<CutsceneParameters>("gameparameters#" + _parametersAssetName);
            foreach (var background in _parameters.Backgrounds)
                _scene.Add(background, SceneDepth.Background);
            foreach (var foreground in _parameters.Foregrounds)
                _scene.Add(foreground, SceneDepth.Foreground);
            // A blank image covering the virtual screen at the highest relative depth, tinted by
            // the fade colour.
            _fadeOverlay = _scene.Add(new StaticImageTemplate { Region = new Rectangle(0, 0, Scene.VirtualWidth, Scene.VirtualHeight), RelativeDepth = int.MaxValue }, SceneDepth.HUD);
            // Holds the first fade's starting colour until its scheduled start.
            _fade = new ColorTween(_parameters.Fades[0].FromColor, _parameters.Fades[0].FromColor, 0f);
            _fadeOverlay.Color = _fade.Value;
            foreach (var fade in _parameters.Fades)
                _timeline.AddEvent(() => _fade = new ColorTween(fade.FromColor, fade.ToColor, fade.Duration), fade.StartTime);
            _timeline.AddEvent(Finish, _parameters.FinishTime);
            // Music starts on the first timeline step.
            if (_parameters.MusicAssetName != null)
                _timeline.AddEvent(() => _audio.PlayMusic(_parameters.MusicAssetName), 0f);
        }

        public override void Update(GameTime gameTime)
        {
            if (_finished)
                return;
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A skip finishes instead of advancing, so no further timeline events fire.
            var input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            if (input.IsButtonPressed(Buttons.Start) || input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.B))
                Finish();
            else
                _timeline.AddTime(elapsedSeconds);
            // Stops here if Finish ran, from a skip or the FinishTime event.
            if (_finished)
                return;
            foreach (KeyValuePair<Renderable, Vector3> motion in _motions)
            {
                Vector4 color = motion.Key.Color;
                // Alpha is clamped, so a fade rate may run past its end. For example, 0.9 plus 1/s
                // over 0.2 s stays at 1.
                color.W = MathHelper.Clamp(color.W + motion.Value.Z * elapsedSeconds, 0f, 1f);
                motion.Key.Color = color;
                // Moves by velocity times frame time.
                motion.Key.Position += new Vector2(motion.Value.X, motion.Value.Y) * elapsedSeconds;
            }
            _fade.Update(elapsedSeconds);
            _fadeOverlay.Color = _fade.Value;
            _scene.Update(elapsedSeconds);
        }

        public override void Draw(GameTime gameTime)
        {
            _scene.Draw();
        }

        protected void SetMotion(Renderable renderable, Vector2 velocity, float opacityDerivative)
        {
            // Replaces any earlier motion of the same renderable.
            _motions[renderable] = new Vector3(velocity, opacityDerivative);
        }

        protected void StopMotion(Renderable renderable)
        {
            _motions.Remove(renderable);
        }

        /// <summary>
        /// Only sprite instances can play animations; the renderable is cast to one.
        /// </summary>
        protected static void Play(Renderable sprite, string animation, bool loop)
        {
            ((SpriteInstance)sprite).Play(new StringId(animation), loop);
        }

        protected void DropIn(Renderable sprite, float spawnTime, Vector2 velocity, float opacityDerivative, float landTime, string landAnimation, bool loop, SoundEffectTemplate landSound)
        {
            // Hidden until spawnTime, then shown fully transparent, moving and fading in by
            // opacityDerivative until landTime.
            sprite.Visible = false;
            _timeline.AddEvent(() =>
            {
                sprite.Visible = true;
                sprite.Color = new Vector4(1f, 1f, 1f, 0f);
                SetMotion(sprite, velocity, opacityDerivative);
            }, spawnTime);
            _timeline.AddEvent(() =>
            {
                // Landing snaps to fully opaque and stops the motion, whatever the fade reached.
                sprite.Color = Vector4.One;
                StopMotion(sprite);
                Play(sprite, landAnimation, loop);
                _audio.Play(landSound);
            }, landTime);
        }

        protected void Run(Renderable sprite, string animation, Vector2 velocity, SoundEffectTemplate sound)
        {
            Play(sprite, animation, true);
            SetMotion(sprite, velocity, 0f);
            _audio.Play(sound);
        }

        private void Finish()
        {
            // Finish may be reached from a skip and the FinishTime event; the flag lets it raise
            // Finished only once.
            if (_finished)
                return;
            _finished = true;
            Finished?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops media playback, then frees the timeline, scene and content.
                MediaPlayer.Stop();
                _timeline.Clear();
                _scene.Clear();
                _content.Dispose();
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        protected bool IsDisposed { get { return _disposed; } }

        private void HoldFadeColor() { _fade.FromColor = _fade.ToColor; }
    }
}
