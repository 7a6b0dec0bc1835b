/*
 * Shows a short text message that drifts and fades out. Its position is in pixels: the world
 * position scaled up, plus the template offset. Initialize creates the BitmapText and starts the
 * timer. Each PreSceneDrawUpdate moves the text by ScrollVelocity, lowers its alpha in proportion
 * to the time left, and asks the manager to remove it when time is up.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Video;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities.Effects {
    internal sealed partial class Marquee : IGameEntity {
        private readonly GameContext _context;
        private readonly string _message;
        private readonly float _duration;
        private float _timeRemaining;

        private bool _disposed;

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _text.Dispose();
            _disposed = true;
        }

        public bool IsDisposed {
            get {
                return _disposed;
            }
        }

        private readonly NinjaParameters.PowerupCollectMarqueeParameters _parameters;
        private Vector2 _position;
        private BitmapText _text;

        public Marquee(GameContext context, string message, Vector2 position, NinjaParameters.PowerupCollectMarqueeParameters parameters) {
            _context = context;
            _message = message;
            _duration = parameters.Duration;
            _parameters = parameters;
            _position = position * GameConstants.PixelsPerMeter + parameters.StartPositionOffset;
            // The marquee reports itself as disposed until Initialize runs.
            _disposed = true;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _text = _context.Scene.Add(_parameters.Text, SceneDepth.Effects);
            _text.Text = _message;
            _timeRemaining = _duration;
            _disposed = false;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) { }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            // During Update the removal is only queued, so this frame still moves and fades the
            // text.
            if ((_timeRemaining -= elapsedSeconds) <= 0f)
                _context.GameEntities.Remove(this);
            _text.Position = _position += _parameters.ScrollVelocity * elapsedSeconds;
            // Example: a 2 s duration with 0.5 s left gives an alpha of 0.25. The clamp stops the
            // alpha going negative on the last frame.
            _text.Color = new Vector4(1f, 1f, 1f, MathHelper.Clamp(_timeRemaining / _duration, 0f, 1f));
        }
    }
}
