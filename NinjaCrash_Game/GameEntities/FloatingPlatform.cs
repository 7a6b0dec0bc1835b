/*
 * A kinematic platform that bobs up and down and carries decorative layers: its own renderables,
 * debris that bobs separately, spike sets with sparkle and shine effects, and child particle
 * systems. PreWorldStepUpdate steers the body by velocity so the physics step lands it on a sine
 * curve. PreSceneDrawUpdate then places each renderable at the body's pixel position and advances
 * the spike sets. Every renderable is created through AddRenderables into one list so Dispose
 * frees them together, while particle systems are added to and removed from the entity manager
 * along with the platform.
 */
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Time;
using System.Collections.Generic;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class FloatingPlatform : IGameEntity
    {
        /// <summary>
        /// A group of directional spikes fixed to the platform body. Sparkles appear at random
        /// times on spike tips, drawn from a fixed pool of renderables, and a shine overlay follows
        /// a quadratic alpha curve that restarts whenever any spike in the set pierces something.
        /// </summary>
        private class SpikeSet
        {
            private readonly FloatingPlatform _platform;
            private readonly ISpike[] _spikes;
            /// <summary>
            /// Remembers the last sparkling spike so the same one is not picked twice in a row; -1
            /// means none yet.
            /// </summary>
            private int _prevSpikeIndex;
            /// <summary>
            /// Seconds since the last pierce, capped at the shine duration.
            /// </summary>
            private float _currentShineTime;

            private void spike_PiercedSomething(
                ISpike sender,
                EventArgs e)
            {
                _currentShineTime = 0.0f;
            }

            private readonly FloatingPlatformTemplate.SpikeSetTemplate _template;
            private readonly List<SpikeSparkle> _sparkles = new();
            private Renderable[] _sparkleRenderables;
            private Renderable[] _shineRenderables;
            private float _timeToNextSparkle;

            public SpikeSet(FloatingPlatform platform, FloatingPlatformTemplate.SpikeSetTemplate template)
            {
                _platform = platform;
                _template = template;
                _prevSpikeIndex = -1;
                // Each spike template becomes a DirectionalSpike on the platform's body, so
                // SpikeSet must be built after the body exists.
                _spikes = Array.ConvertAll(template.Spikes, s => (ISpike)new DirectionalSpike(platform.Context, platform.Body, s.Position, s.Angle));
                foreach (var spike in _spikes)
                    spike.PiercedSomething += spike_PiercedSomething;
                // Sparkle renderables come from the shared pool in the parameters; hidden ones are
                // free slots.
                _sparkleRenderables = platform.AddRenderables(platform.Parameters.Spikes.SparkleEffect.RenderablePool, SceneDepth.Effects);
                _shineRenderables = platform.AddRenderables(template.ShineRenderables, SceneDepth.Platforms);
                Array.ForEach(_sparkleRenderables, r => r.Visible = false);
                // Starting at the full duration puts the shine at the end of its curve instead of
                // the start.
                _currentShineTime = platform.Parameters.Spikes.ShineEffect.Duration;
                QueueSparkle();
            }

            /// <summary>
            /// Next delay is SparklePeriod plus a NextBinomial draw scaled by
            /// SparklePeriod_MaxDeviation.
            /// </summary>
            private void QueueSparkle() { _timeToNextSparkle = _template.SparklePeriod + _platform.Random.NextBinomial() * _template.SparklePeriod_MaxDeviation; }

            public void Update(float elapsedSeconds, Vector2 platformPosition)
            {
                // Counts down and tests in one expression.
                if ((_timeToNextSparkle -= elapsedSeconds) <= 0f)
                {
                    // The first hidden renderable is the free slot; with none free, or no spikes,
                    // no sparkle is made but the timer is still re-queued.
                    int sparkleIndex = Array.FindIndex(_sparkleRenderables, r => !r.Visible);
                    if (sparkleIndex >= 0 && _spikes.Length > 0)
                    {
                        int spikeIndex = _platform.Random.Next(_spikes.Length);
                        // A repeated pick moves on to the next spike, wrapping around; with a
                        // single spike the repeat is allowed. Example: 3 spikes, previous 2, draw
                        // 2 gives 0.
                        if (spikeIndex == _prevSpikeIndex && _spikes.Length > 1)
                            spikeIndex = (spikeIndex + 1) % _spikes.Length;
                        _prevSpikeIndex = spikeIndex;
                        _sparkleRenderables[sparkleIndex].Visible = true;
                        _sparkles.Add(new SpikeSparkle { SpikeIndex = spikeIndex, SparkleIndex = sparkleIndex });
                    }
                    QueueSparkle();
                }
                var sparkle = _platform.Parameters.Spikes.SparkleEffect;
                // Walks backwards so RemoveAt does not skip the next entry.
                for (int i = _sparkles.Count - 1; i >= 0; i--)
                {
                    var s = _sparkles[i];
                    var r = _sparkleRenderables[s.SparkleIndex];
                    // SpikeSparkle is a class, so this ages the record stored in the list.
                    float t = s.CurrentTime += elapsedSeconds;
                    if (t >= sparkle.Duration)
                    {
                        // Hiding the renderable returns it to the free pool.
                        r.Visible = false;
                        _sparkles.RemoveAt(i);
                        continue;
                    }
                    // Follows the spike tip every frame because the platform moves.
                    r.Position = ((DirectionalSpike)_spikes[s.SpikeIndex]).TipPosition * GameConstants.PixelsPerMeter;
                    // Alpha is A·t² + B·t from the sparkle parameters. Example: A = -4, B = 4, t =
                    // 0.5 gives -1 + 2 = 1.
                    r.Color = new Vector4(1f, 1f, 1f, sparkle.DurationCoefficientA * t * t + sparkle.DurationCoefficientB * t);
                }
                var shine = _platform.Parameters.Spikes.ShineEffect;
                // Clamping at Duration holds the shine at its final alpha until the next pierce
                // restarts it.
                float time = _currentShineTime = Math.Min(_currentShineTime + elapsedSeconds, shine.Duration);
                foreach (var renderable in _shineRenderables)
                {
                    renderable.Position = platformPosition;
                    renderable.Color = new Vector4(1f, 1f, 1f, shine.DurationCoefficientA * time * time + shine.DurationCoefficientB * time);
                }
            }

            /// <summary>
            /// One live sparkle: which spike it sits on, which pooled renderable shows it, and its
            /// age in seconds.
            /// </summary>
            private class SpikeSparkle
            {
                public int SpikeIndex;
                public int SparkleIndex;
                public float CurrentTime;
            }
        }

        public const string ParametersAssetName = "gameparameters#parameters\\floatingplatform";
        private readonly GameContext _context;
        /// <summary>
        /// Sized in the constructor but filled in Initialize, once the body exists.
        /// </summary>
        private readonly SpikeSet[] _spikeSets;
        private readonly ParticleSystem[] _particleSystems;
        private float _oscillationFrequency;
        private float _oscillationMaxDeviation;
        private bool _oscillate;
        /// <summary>
        /// Oscillation phase counted in whole cycles; it starts at a random fraction so platforms
        /// start at different phases.
        /// </summary>
        private float _elapsedIntervals;
        private bool _initialized;

        static FloatingPlatform()
        {
            _random = new Random();
        }

        public float OscillationFrequency
        {
            get { return _oscillationFrequency; }
            set { _oscillationFrequency = value; }
        }

        public float OscillationMaxDeviation
        {
            get { return _oscillationMaxDeviation; }
            set { _oscillationMaxDeviation = value; }
        }

        public bool Oscillate
        {
            get { return _oscillate; }
            set { _oscillate = value; }
        }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        internal GameContext Context
        {
            get { return _context; }
        }

        internal Body Body
        {
            get { return _body; }
        }

        internal Random Random
        {
            get { return _random; }
        }

        internal FloatingPlatformParameters Parameters
        {
            get { return _parameters; }
        }

        private static readonly Random _random;
        private readonly FloatingPlatformTemplate _template;
        private readonly FloatingPlatformParameters _parameters;
        /// <summary>
        /// Every renderable made through AddRenderables, kept so Dispose can free them all.
        /// </summary>
        private readonly List<Renderable> _allRenderables = new();
        private Body _body;
        private Renderable[] _renderables;
        private Renderable[] _debriRenderables;
        /// <summary>
        /// Seconds of draw updates so far; it drives the debris bobbing only.
        /// </summary>
        private float _time;

        public FloatingPlatform(GameContext context, FloatingPlatformTemplate template)
        {
            _context = context;
            _template = template;
            _parameters = context.Content.Load<FloatingPlatformParameters>(ParametersAssetName);
            _oscillationFrequency = template.VerticalOscillation.Frequency;
            _oscillationMaxDeviation = template.VerticalOscillation.MaximumDeviation;
            _oscillate = true;
            _elapsedIntervals = _random.NextSingle();
            // Null spike-set or particle-system arrays in the template count as empty.
            _spikeSets = new SpikeSet[template.SpikeSets?.Length ?? 0];
            _particleSystems = Array.ConvertAll(template.ParticleSystems ?? new ParticleSystemTemplate[0],
                p => new ParticleSystem(context, p));
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _body = _template.Body.CreateBody(_context.World, _template.Position, this);
            // Kinematic bodies move only by their set velocity and are not pushed by forces or
            // contacts.
            _body.BodyType = BodyType.Kinematic;
            _renderables = AddRenderables(_template.Renderables, SceneDepth.Platforms);
            // Each debris item has its own scene depth, so AddRenderables is called once per item
            // and its single result taken.
            _debriRenderables = Array.ConvertAll(_template.FloatingDebri, d => AddRenderables(new[] { d.Renderable }, d.SceneDepth)[0]);
            for (int i = 0; i < _spikeSets.Length; i++)
                _spikeSets[i] = new SpikeSet(this, _template.SpikeSets[i]);
            // Particle systems run as separate entities in the manager.
            Array.ForEach(_particleSystems, gameEntityManager.Add);
            _initialized = true;
            ((IGameEntity)this).PreSceneDrawUpdate(0f);
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            // When stopped or when no time passed, the platform holds still, which also avoids
            // dividing by zero below.
            if (!_oscillate || elapsedSeconds <= 0f)
            {
                _body.LinearVelocity = Vector2.Zero;
                return;
            }
            _elapsedIntervals += elapsedSeconds * _oscillationFrequency;
            float y = _template.Position.Y + _oscillationMaxDeviation * MathF.Sin(MathHelper.TwoPi * _elapsedIntervals);
            // The velocity that reaches the target height after this step. Example: template Y 10,
            // deviation 0.5, phase 0.25 gives target 10.5; from 10.4 over 0.1 s the velocity is 1
            // m/s.
            _body.LinearVelocity = new Vector2(0f, (y - _body.Position.Y) / elapsedSeconds);
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) { }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        {
            _time += elapsedSeconds;
            Vector2 position = _body.Position * GameConstants.PixelsPerMeter;
            foreach (var renderable in _renderables)
                renderable.Position = position;
            for (int i = 0; i < _debriRenderables.Length; i++)
            {
                var oscillation = _template.FloatingDebri[i].VerticalOscillation;
                // Debris bobs on its own sine of draw time, independent of the body's oscillation,
                // and the offset is converted to pixels.
                float offset = oscillation.MaximumDeviation * MathF.Sin(MathHelper.TwoPi * oscillation.Frequency * _time);
                _debriRenderables[i].Position = position + new Vector2(0f, offset * GameConstants.PixelsPerMeter);
            }
            foreach (var spikeSet in _spikeSets)
                spikeSet.Update(elapsedSeconds, position);
            for (int i = 0; i < _particleSystems.Length; i++)
                _particleSystems[i].Position = _body.Position + _template.ParticleSystems[i].Position;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            // Particle systems leave the manager before the renderables and body are freed.
            Array.ForEach(_particleSystems, gameEntityManager.Remove);
            _allRenderables.ForEach(r => r.Dispose());
            _body.Dispose();
            _initialized = false;
        }

        /// <summary>
        /// A null template array yields an empty result; results are also recorded for disposal.
        /// </summary>
        private Renderable[] AddRenderables(IRenderableTemplate[] templates, SceneDepth depth)
        {
            Renderable[] renderables = Array.ConvertAll(templates ?? new IRenderableTemplate[0], t => _context.Scene.Add(t, depth));
            _allRenderables.AddRange(renderables);
            return renderables;
        }
    }
}
