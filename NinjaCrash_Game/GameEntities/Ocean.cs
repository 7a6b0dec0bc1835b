/*
 * The sea along the bottom of the world. It is a static body spanning the world that makes
 * splashes when things fall in, plus layers of tiled renderables that scroll sideways and bob on a
 * sine wave. The collision and separation handlers share _splashed so that each body splashes once
 * per entry. Per-layer motion lives in _oscillations, one entry per layer, advanced in
 * PreWorldStepUpdate.
 */
using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed class Ocean : IGameEntity {
        /// <summary>
        /// Tiles are placed one pixel closer together than their width, so the seams between them
        /// are covered.
        /// </summary>
        private const int PixelHPosOffset = 1;

        private readonly GameContext _context;

        private bool _initialized;

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
        }

        private const string ParametersAssetName = "parameters\\ocean";
        private readonly OceanTemplate _template;
        /// <summary>
        /// The bodies touching the water right now. A body splashes again only after it separates
        /// and re-enters.
        /// </summary>
        private readonly HashSet<Body> _splashed = new();
        private OceanParameters _parameters;
        private Body _body;
        private Renderable[][] _layers;
        private Oscillation[] _oscillations;

        public Ocean(GameContext context, OceanTemplate template) {
            _context = context;
            _template = template;
        }

        public float Altitude => _parameters.Altitude;

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _parameters = _context.Content.Load<OceanParameters>("gameparameters#" + ParametersAssetName);
            // Centred horizontally at half the world width.
            _body = _parameters.Body.CreateBody(_context.World, new Vector2(GameEntityManager.WorldWidth / 2, _parameters.Altitude), this);
            _body.BodyType = BodyType.Static;
            _body.OnCollision += (fixtureA, fixtureB, contact) => {
                // Sensors never splash. HashSet.Add returns false for a body already in the set,
                // so repeat contacts during one entry are ignored.
                if (!fixtureB.IsSensor && _splashed.Add(fixtureB.Body)) {
                    var splash = fixtureB.Body.UserData is Ninja ? _template.NinjaSplashEffect : _template.MiscSplashEffect;
                    // The splash appears at the body's x, on the water line.
                    _context.GameEntities.Add(new StationaryEffect(_context, splash.SpriteInstance, SceneDepth.Effects, new Vector2(fixtureB.Body.Position.X, _parameters.Altitude)));
                    _context.Audio.Play(splash.SoundEffect);
                }
                // Returning true keeps the collision response.
                return true;
            };
            _body.OnSeparation += (fixtureA, fixtureB) => _splashed.Remove(fixtureB.Body);
            _layers = new Renderable[_template.Layers.Length][];
            _oscillations = new Oscillation[_layers.Length];
            for (int i = 0; i < _layers.Length; i++) {
                var layer = _template.Layers[i];
                // Creates one renderable per tile, RenderableCount tiles per layer.
                _layers[i] = Array.ConvertAll(new int[layer.RenderableCount], j => _context.Scene.Add(layer.Renderable, layer.SceneDepth));
                _oscillations[i] = new Oscillation { MaximumDeviation = layer.VerticalOscillation.MaximumDeviation, Frequency = layer.VerticalOscillation.Frequency };
            }
            // One zero-length update runs right after this, so the tiles are positioned before the
            // first draw.
            _initialized = true;
            ((IGameEntity)this).PreWorldStepUpdate(0f);
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            for (int i = 0; i < _layers.Length; i++) {
                var layer = _template.Layers[i];
                // Taken by ref so that changes go back into the array rather than into a copy.
                ref Oscillation o = ref _oscillations[i];
                // Uses the first tile's size and the template's x scale.
                float tileWidth = _layers[i][0].Size.X * layer.Renderable.Scale.X - PixelHPosOffset;
                o.ElapsedIntervals += elapsedSeconds * o.Frequency;
                // The scroll offset is passed through MathUtils.Wrap with bounds 0 and the tile
                // width.
                o.ScrollOffset = MathUtils.Wrap(o.ScrollOffset + layer.HorizontalSpeed * GameConstants.PixelsPerMeter * elapsedSeconds, 0f, tileWidth);
                // Example: at a frequency of 0.5 Hz, after 0.5 s there are 0.25 intervals and
                // sin(π/2) = 1, the top of the swell.
                float y = (_parameters.Altitude + o.MaximumDeviation * MathF.Sin(MathHelper.TwoPi * o.ElapsedIntervals)) * GameConstants.PixelsPerMeter;
                // Tile j starts at offset + (j − 1) × width, so tile 0 begins one tile to the left
                // of the offset.
                for (int j = 0; j < _layers[i].Length; j++)
                    _layers[i][j].Position = new Vector2(o.ScrollOffset + (j - 1) * tileWidth, y);
            }
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _body.Dispose();
            foreach (var layer in _layers)
                Array.ForEach(layer, r => r.Dispose());
            _initialized = false;
        }

        private struct Oscillation {
            public float MaximumDeviation;
            public float Frequency;
            public float ElapsedIntervals;
            public float ScrollOffset;
        }
    }
}
