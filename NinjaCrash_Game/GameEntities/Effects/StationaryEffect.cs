/*
 * Plays a sprite animation once at a fixed world position and removes itself through the entity
 * manager when the animation ends. The sprite exists only between Initialize and Dispose, and
 * IsDisposed reads true from construction until Initialize and again after Dispose.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Video;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Game.GameEntities.Effects
{
    internal sealed partial class StationaryEffect : IGameEntity
    {
        private readonly GameContext _context;
        private bool _disposed;

        public StationaryEffect(
            GameContext context,
            SpriteInstanceTemplate template,
            SceneDepth sceneDepth,
            Vector2 position)
        {
            _disposed = true;
            _context = context;
            _template = template;
            _sceneDepth = sceneDepth;
            _position = position;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _sprite.Dispose();
            _disposed = true;
        }
        
        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }
        
        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        { }

        public bool IsDisposed
        {
            get { return _disposed; }
        }

        private readonly SpriteInstanceTemplate _template;
        private readonly SceneDepth _sceneDepth;
        private readonly Vector2 _position;
        private SpriteInstance _sprite;

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _sprite = _context.Scene.Add(_template, _sceneDepth);
            // The position is kept in meters and converted to pixels here.
            _sprite.Position = _position * GameConstants.PixelsPerMeter;
            // Restarts the template's current animation with looping off, so IsAnimationFinished
            // can become true.
            _sprite.Play(_sprite.CurrentAnimation, false);
            _disposed = false;
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            // Checked once per step before the world update.
            if (_sprite.IsAnimationFinished())
                _context.GameEntities.Remove(this);
        }
    }
}
