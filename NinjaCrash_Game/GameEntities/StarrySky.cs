/*
 * Background stars that each fade in and out once at a random spot in an altitude band. CreateStar
 * adds one star and schedules itself again after a random pause, so stars keep appearing from
 * Initialize until Dispose cancels the chain. Each draw update advances every star's blink and
 * disposes stars whose blink has finished.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Video;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class StarrySky : IGameEntity
    {
        private class Star
        {
            public float BlinkTime;
            public Renderable Renderable;
        }

        private readonly GameContext _context;
        private bool _initialized;

        static StarrySky()
        {
            _random = new Random();
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            CreateStar();
            _initialized = true;
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        private static readonly Random _random;
        private readonly StarrySkyTemplate _template;
        private readonly List<Star> _stars = new();

        public StarrySky(GameContext context, StarrySkyTemplate template)
        {
            _context = context;
            _template = template;
        }

        private void CreateStar()
        {
            var renderables = _template.StarSprites.Renderables;
            var star = new Star { Renderable = _context.Scene.Add(renderables[_random.Next(renderables.Length)], _template.StarSprites.SceneDepth) };
            // X is drawn across the virtual screen width in pixels; the altitude is drawn in
            // meters and converted.
            star.Renderable.Position = new Vector2(_random.NextFloat(Scene.VirtualWidth), _random.NextFloat(_template.StartAltitude, _template.EndAltitude) * GameConstants.PixelsPerMeter);
            // Starts invisible and fades in through the blink curve.
            star.Renderable.Color = new Vector4(1f, 1f, 1f, 0f);
            _stars.Add(star);
            _context.Timeline.AddEvent(CreateStar, _random.NextFloat(_template.MinPause, _template.MaxPause));
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) { }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        {
            // Walks backwards so RemoveAt does not skip the next star.
            for (int i = _stars.Count - 1; i >= 0; i--)
            {
                var star = _stars[i];
                star.BlinkTime += elapsedSeconds;
                // Alpha follows sin(π·t / BlinkDuration): 0 at the start, 1 at the midpoint, 0 at
                // the end. Example: duration 2 and t 0.5 give sin(π/4) ≈ 0.71.
                star.Renderable.Color = new Vector4(1f, 1f, 1f, MathF.Sin(MathHelper.Pi * star.BlinkTime / _template.BlinkDuration));
                if (star.BlinkTime >= _template.BlinkDuration)
                {
                    star.Renderable.Dispose();
                    _stars.RemoveAt(i);
                }
            }
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _context.Timeline.CancelAll(CreateStar);
            _stars.ForEach(s => s.Renderable.Dispose());
            _initialized = false;
        }
    }
}
