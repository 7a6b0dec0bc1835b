/*
 * A hazard that erupts a flame at random times and places along a horizontal range. Initialize
 * creates a disabled static flame body and a hidden sprite, registers the optional ember particle
 * system, and schedules the first eruption on the shared timeline. Each Erupt moves the body to a
 * random point, enables it, plays the flame once with a sound, runs the embers for a set time, and
 * schedules the next eruption. PreWorldStepUpdate turns the flame off again when its animation
 * ends, and Dispose cancels every pending Erupt and StopEmbers event.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;
using FarseerPhysics.Dynamics;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities.Hazards
{
    internal sealed partial class LavaFlames : IHazard
    {
        private readonly GameContext _context;
        private readonly ParticleSystem _embers;
        private bool _flipHorizontally;
        private bool _initialized;

        static LavaFlames()
        {
            _random = new Random();
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            // The flame body can touch anything only while the eruption animation plays.
            if (_flameSprite.IsAnimationFinished())
            {
                _flameBody.Enabled = false;
                _flameSprite.Visible = false;
            }
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        { }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        HazardType IHazard.Type
        {
            get { return HazardType.LavaFlames; }
        }

        private static readonly Random _random;
        private readonly LavaFlamesTemplate _template;
        private SpriteInstance _flameSprite;
        private Body _flameBody;

        public LavaFlames(GameContext context, LavaFlamesTemplate template)
        {
            _context = context;
            _template = template;
            // Embers are optional; when present they start disabled and run as their own entity
            // from Initialize on.
            if (template.Embers.HasValue)
                _embers = new ParticleSystem(context, template.Embers.Value.ParticleSystem) { Enabled = false };
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _flameBody = _template.FlameBody.CreateBody(_context.World, new Vector2(_template.RangeStart, _template.Altitude), this);
            _flameBody.BodyType = BodyType.Static;
            _flameBody.Enabled = false;
            _flameSprite = _context.Scene.Add(_template.FlameSprite, SceneDepth.Effects);
            _flameSprite.Visible = false;
            if (_embers != null)
                gameEntityManager.Add(_embers);
            QueueEruption();
            _initialized = true;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _context.Timeline.CancelAll(Erupt);
            _context.Timeline.CancelAll(StopEmbers);
            if (_embers != null)
                gameEntityManager.Remove(_embers);
            _flameBody.Dispose();
            _flameSprite.Dispose();
            _initialized = false;
        }

        /// <summary>
        /// Delay drawn between MinSpawnTime and MaxSpawnTime seconds.
        /// </summary>
        private void QueueEruption() { _context.Timeline.AddEvent(Erupt, _random.NextFloat(_template.MinSpawnTime, _template.MaxSpawnTime)); }

        private void StopEmbers() { _embers.Enabled = false; }

        private void Erupt()
        {
            var position = new Vector2(_random.NextFloat(_template.RangeStart, _template.RangeEnd), _template.Altitude);
            // Random choice of mirrored or normal flame art.
            _flipHorizontally = _random.Next(2) == 0;
            _flameBody.Position = position;
            _flameBody.Enabled = true;
            _flameSprite.Position = position * GameConstants.PixelsPerMeter;
            _flameSprite.FlipHorizontally = _flipHorizontally;
            // Restarting with looping off lets PreWorldStepUpdate detect the end.
            _flameSprite.Play(_flameSprite.CurrentAnimation, false);
            _flameSprite.Visible = true;
            _context.Audio.Play(_template.FireEruptionSoundEffect);
            if (_embers != null)
            {
                // Ember position is the eruption point plus the template's ember offset, both in
                // meters.
                _embers.Position = position + _template.Embers.Value.ParticleSystem.Position;
                _embers.Enabled = true;
                // A pending stop from an earlier eruption is cancelled, so the embers run the full
                // duration from this one.
                _context.Timeline.CancelAll(StopEmbers);
                _context.Timeline.AddEvent(StopEmbers, _template.Embers.Value.Duration);
            }
            // Rescheduling inside Erupt keeps eruptions going until Dispose cancels the event.
            QueueEruption();
        }
    }
}
