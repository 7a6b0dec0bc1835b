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
        private readonly Dictionary<Renderable, Motion> _motions = new Dictionary<Renderable, Motion>();
        private ContentManager _content;
        private Scene _scene;
        private Timeline _timeline;
        private Audio _audio;
        private CutsceneParameters _parameters;
        private ColorTween _fade;
        private Renderable _fadeOverlay;
        private bool _musicStarted;
        private bool _finished;
        private bool _disposed;

        // Raised once, when the cutscene reaches its finish time or the player skips it; the owner then removes and disposes it.
        public event NinjaCrash.EventHandler<Cutscene, EventArgs> Finished;

        protected Cutscene(Microsoft.Xna.Framework.Game game, string parametersAssetName, PlayerIndex playerIndex)
            : base(game)
        {
            _parametersAssetName = parametersAssetName;
            _playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get { return _playerIndex; } }

        protected Scene Scene { get { return _scene; } }
        protected Timeline Timeline { get { return _timeline; } }
        protected Audio Audio { get { return _audio; } }
        protected ContentManager Content { get { return _content; } }
        protected CutsceneParameters Parameters { get { return _parameters; } }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _audio = (Audio)Game.Services.GetService(typeof(Audio));
            _scene = new Scene(GraphicsDevice, _content);
            _timeline = new Timeline();
            _parameters = _content.Load<CutsceneParameters>("gameparameters#" + _parametersAssetName);
            foreach (IRenderableTemplate background in _parameters.Backgrounds)
                _scene.Add(background, SceneDepth.Background);
            foreach (IRenderableTemplate foreground in _parameters.Foregrounds)
                _scene.Add(foreground, SceneDepth.Foreground);

            var overlay = new StaticImageTemplate();
            overlay.Region = new Rectangle(0, 0, Scene.VirtualWidth, Scene.VirtualHeight);
            overlay.RelativeDepth = int.MaxValue;
            _fadeOverlay = _scene.Add(overlay, SceneDepth.HUD);
            Vector4 startColor = _parameters.Fades.Length > 0 ? _parameters.Fades[0].FromColor : Vector4.Zero;
            _fade = new ColorTween(startColor, startColor, 0f);
            _fadeOverlay.Color = _fade.Value;
            foreach (CutsceneParameters.FadeParameters fade in _parameters.Fades)
            {
                CutsceneParameters.FadeParameters f = fade;
                _timeline.AddEvent(() => StartFade(f), f.StartTime);
            }
            _timeline.AddEvent(Finish, _parameters.FinishTime);
        }

        public override void Update(GameTime gameTime)
        {
            if (_finished)
                return;
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (!_musicStarted)
            {
                _musicStarted = true;
                if (!string.IsNullOrEmpty(_parameters.MusicAssetName))
                    _audio.PlayMusic(_parameters.MusicAssetName);
            }
            GamePadInputSource input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            if (input.IsButtonPressed(Buttons.Start) || input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.B))
            {
                Finish();
                return;
            }
            _timeline.AddTime(elapsedSeconds);
            if (_finished)
                return;
            foreach (KeyValuePair<Renderable, Motion> pair in _motions)
            {
                Renderable renderable = pair.Key;
                renderable.Position += pair.Value.Velocity * elapsedSeconds;
                if (pair.Value.OpacityDerivative != 0f)
                {
                    Vector4 color = renderable.Color;
                    color.W = MathHelper.Clamp(color.W + pair.Value.OpacityDerivative * elapsedSeconds, 0f, 1f);
                    renderable.Color = color;
                }
            }
            _fade.Update(elapsedSeconds);
            if (_fade.IsFinished)
                HoldFadeColor();
            _fadeOverlay.Color = _fade.Value;
            _scene.Update(elapsedSeconds);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            _scene.Draw();
            base.Draw(gameTime);
        }

        // Moves the renderable each frame by velocity (pixels per second) and changes its opacity by opacityDerivative (per second).
        protected void SetMotion(Renderable renderable, Vector2 velocity, float opacityDerivative)
        {
            _motions[renderable] = new Motion { Velocity = velocity, OpacityDerivative = opacityDerivative };
        }

        protected void SetMotion(Renderable renderable, Vector2 velocity)
        {
            SetMotion(renderable, velocity, 0f);
        }

        protected void StopMotion(Renderable renderable)
        {
            _motions.Remove(renderable);
        }

        protected static void Play(Renderable sprite, string animation, bool loop)
        {
            ((SpriteInstance)sprite).Play(new StringId(animation), loop);
        }

        protected void PlaySound(SoundEffectTemplate soundEffect)
        {
            _audio.Play(soundEffect);
        }

        private void StartFade(CutsceneParameters.FadeParameters fade)
        {
            _fade.FromColor = fade.FromColor;
            _fade.ToColor = fade.ToColor;
            _fade.Duration = fade.Duration;
            _fade.Start();
        }

        private void Finish()
        {
            if (_finished)
                return;
            _finished = true;
            if (Finished != null)
                Finished(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MediaPlayer.Stop();
                _timeline.Clear();
                _scene.Clear();
                _content.Dispose();
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        protected bool IsDisposed { get { return _disposed; } }

        #region Anonymous Methods

        private void HoldFadeColor() { _fade.FromColor = _fade.ToColor; }

        #endregion

        private struct Motion
        {
            public Vector2 Velocity;
            public float OpacityDerivative;
        }
    }
}
