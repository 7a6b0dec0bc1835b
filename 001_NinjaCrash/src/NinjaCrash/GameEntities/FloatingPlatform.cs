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
        private class SpikeSet
        {
            private readonly FloatingPlatform _platform;
            private readonly ISpike[] _spikes;
            private int _prevSpikeIndex;
            private float _currentShineTime;

            private void spike_PiercedSomething(
                ISpike sender,
                EventArgs e)
            {
                _currentShineTime = 0.0f;
            }

            private readonly FloatingPlatformTemplate.SpikeSetTemplate _template;
            private readonly List<SpikeSparkle> _sparkles = new List<SpikeSparkle>();
            private Renderable[] _sparkleRenderables;
            private Renderable[] _shineRenderables;
            private float _timeToNextSparkle;

            public SpikeSet(
                FloatingPlatform platform,
                FloatingPlatformTemplate.SpikeSetTemplate template)
            {
                _platform = platform;
                _template = template;
                _spikes = new ISpike[template.Spikes.Length];
                _prevSpikeIndex = -1;
            }

            public void Initialize()
            {
                for (int i = 0; i < _spikes.Length; i++)
                {
                    FloatingPlatformTemplate.SpikeTemplate spike = _template.Spikes[i];
                    _spikes[i] = new DirectionalSpike(_platform.Context, _platform.Body, spike.Position, spike.Angle);
                    _spikes[i].PiercedSomething += spike_PiercedSomething;
                }
                FloatingPlatformParameters.SpikesParameters parameters = _platform.Parameters.Spikes;
                _sparkleRenderables = _platform.AddRenderables(parameters.SparkleEffect.RenderablePool, SceneDepth.Effects);
                _shineRenderables = _platform.AddRenderables(_template.ShineRenderables, SceneDepth.Platforms);
                foreach (Renderable renderable in _sparkleRenderables)
                    renderable.Visible = false;
                _currentShineTime = parameters.ShineEffect.Duration;
                QueueSparkle();
            }

            private void QueueSparkle()
            {
                _timeToNextSparkle = _template.SparklePeriod + _platform.Random.NextBinomial() * _template.SparklePeriod_MaxDeviation;
            }

            public void Update(
                float elapsedSeconds,
                Vector2 platformPosition)
            {
                FloatingPlatformParameters.SpikesParameters parameters = _platform.Parameters.Spikes;

                _timeToNextSparkle -= elapsedSeconds;
                if (_timeToNextSparkle <= 0f)
                {
                    CreateSparkle();
                    QueueSparkle();
                }

                FloatingPlatformParameters.SpikesParameters.SparkleEffectParameters sparkle = parameters.SparkleEffect;
                for (int i = _sparkles.Count - 1; i >= 0; i--)
                {
                    SpikeSparkle s = _sparkles[i];
                    Renderable renderable = _sparkleRenderables[s.SparkleIndex];
                    s.CurrentTime += elapsedSeconds;
                    if (s.CurrentTime >= sparkle.Duration)
                    {
                        renderable.Visible = false;
                        _sparkles.RemoveAt(i);
                        continue;
                    }
                    float t = s.CurrentTime;
                    renderable.Position = ((DirectionalSpike)_spikes[s.SpikeIndex]).TipPosition * GameConstants.PixelsPerMeter;
                    renderable.Color = new Vector4(1f, 1f, 1f, sparkle.DurationCoefficientA * t * t + sparkle.DurationCoefficientB * t);
                }

                FloatingPlatformParameters.SpikesParameters.ShineEffectParameters shine = parameters.ShineEffect;
                _currentShineTime = Math.Min(_currentShineTime + elapsedSeconds, shine.Duration);
                float shineAlpha = shine.DurationCoefficientA * _currentShineTime * _currentShineTime + shine.DurationCoefficientB * _currentShineTime;
                foreach (Renderable renderable in _shineRenderables)
                {
                    renderable.Position = platformPosition;
                    renderable.Color = new Vector4(1f, 1f, 1f, shineAlpha);
                }
            }

            private void CreateSparkle()
            {
                int sparkleIndex = 0;
                while (sparkleIndex < _sparkleRenderables.Length && _sparkleRenderables[sparkleIndex].Visible)
                    sparkleIndex++;
                if (sparkleIndex == _sparkleRenderables.Length || _spikes.Length == 0)
                    return;

                int spikeIndex = _platform.Random.Next(_spikes.Length);
                if (spikeIndex == _prevSpikeIndex && _spikes.Length > 1)
                    spikeIndex = (spikeIndex + 1) % _spikes.Length;
                _prevSpikeIndex = spikeIndex;

                _sparkleRenderables[sparkleIndex].Visible = true;
                _sparkles.Add(new SpikeSparkle { SpikeIndex = spikeIndex, SparkleIndex = sparkleIndex, CurrentTime = 0f });
            }

            public void Dispose()
            {
                foreach (ISpike spike in _spikes)
                    spike.PiercedSomething -= spike_PiercedSomething;
                DisposeRenderables(_sparkleRenderables);
                DisposeRenderables(_shineRenderables);
            }

            private class SpikeSparkle
            {
                public int SpikeIndex;
                public int SparkleIndex;
                public float CurrentTime;
            }
        }

        public const string ParametersAssetName = "gameparameters#parameters\\floatingplatform";
        private readonly GameContext _context;
        private readonly SpikeSet[] _spikeSets;
        private readonly ParticleSystem[] _particleSystems;
        private float _oscillationFrequency;
        private float _oscillationMaxDeviation;
        private bool _oscillate;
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
        private Body _body;
        private Renderable[] _renderables;
        private Renderable[] _glowRenderables;
        private Renderable[] _debriRenderables;
        private Renderable[] _lanternRenderables;
        private float[] _debriPhases;
        private float _time;

        public FloatingPlatform(
            GameContext context,
            FloatingPlatformTemplate template)
        {
            _context = context;
            _template = template;
            _parameters = context.Content.Load<FloatingPlatformParameters>(ParametersAssetName);
            _oscillationFrequency = template.VerticalOscillation.Frequency;
            _oscillationMaxDeviation = template.VerticalOscillation.MaximumDeviation;
            _oscillate = true;
            _elapsedIntervals = (float)_random.NextDouble();

            FloatingPlatformTemplate.SpikeSetTemplate[] spikeSets = template.SpikeSets ?? new FloatingPlatformTemplate.SpikeSetTemplate[0];
            _spikeSets = new SpikeSet[spikeSets.Length];
            for (int i = 0; i < spikeSets.Length; i++)
                _spikeSets[i] = new SpikeSet(this, spikeSets[i]);

            ParticleSystemTemplate[] particleSystems = template.ParticleSystems ?? new ParticleSystemTemplate[0];
            _particleSystems = new ParticleSystem[particleSystems.Length];
            for (int i = 0; i < particleSystems.Length; i++)
                _particleSystems[i] = new ParticleSystem(context, particleSystems[i]);
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _body = _template.Body.CreateBody(_context.World, _template.Position, this);
            _body.BodyType = BodyType.Kinematic;

            _renderables = AddRenderables(_template.Renderables, SceneDepth.Platforms);

            FloatingPlatformTemplate.GlowParameters[] glows = _template.Glows ?? new FloatingPlatformTemplate.GlowParameters[0];
            _glowRenderables = new Renderable[glows.Length];
            for (int i = 0; i < glows.Length; i++)
                _glowRenderables[i] = _context.Scene.Add(glows[i].Renderable, SceneDepth.Platforms);

            _debriRenderables = new Renderable[_template.FloatingDebri.Length];
            _debriPhases = new float[_debriRenderables.Length];
            for (int i = 0; i < _debriRenderables.Length; i++)
            {
                _debriRenderables[i] = _context.Scene.Add(_template.FloatingDebri[i].Renderable, _template.FloatingDebri[i].SceneDepth);
                _debriPhases[i] = (float)_random.NextDouble();
            }

            _lanternRenderables = AddRenderables(_template.Lanterns.Renderables, SceneDepth.Platforms);

            foreach (SpikeSet spikeSet in _spikeSets)
                spikeSet.Initialize();
            foreach (ParticleSystem particleSystem in _particleSystems)
                gameEntityManager.Add(particleSystem);

            _initialized = true;
            ((IGameEntity)this).PreSceneDrawUpdate(0f);
        }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            if (!_oscillate || elapsedSeconds <= 0f)
            {
                _body.LinearVelocity = Vector2.Zero;
                return;
            }

            // The body is kinematic: a velocity that reaches the next point of the oscillation carries what stands on it.
            _elapsedIntervals += elapsedSeconds * _oscillationFrequency;
            float y = _template.Position.Y + _oscillationMaxDeviation * (float)Math.Sin(MathHelper.TwoPi * _elapsedIntervals);
            _body.LinearVelocity = new Vector2(0f, (y - _body.Position.Y) / elapsedSeconds);
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        {
            _time += elapsedSeconds;
            Vector2 position = _body.Position * GameConstants.PixelsPerMeter;

            foreach (Renderable renderable in _renderables)
                renderable.Position = position;

            for (int i = 0; i < _glowRenderables.Length; i++)
            {
                float strength = 0.5f + 0.5f * (float)Math.Sin(MathHelper.TwoPi * _template.Glows[i].Frequency * _time);
                _glowRenderables[i].Position = position;
                _glowRenderables[i].Color = new Vector4(1f, 1f, 1f, strength);
            }

            for (int i = 0; i < _debriRenderables.Length; i++)
            {
                FloatingPlatformTemplate.OscillationTemplate oscillation = _template.FloatingDebri[i].VerticalOscillation;
                float offset = oscillation.MaximumDeviation * (float)Math.Sin(MathHelper.TwoPi * (oscillation.Frequency * _time + _debriPhases[i]));
                _debriRenderables[i].Position = position + new Vector2(0f, offset * GameConstants.PixelsPerMeter);
            }

            for (int i = 0; i < _lanternRenderables.Length; i++)
                _lanternRenderables[i].Position = (_body.Position + _template.Lanterns.Anchors[i]) * GameConstants.PixelsPerMeter;

            foreach (SpikeSet spikeSet in _spikeSets)
                spikeSet.Update(elapsedSeconds, position);

            for (int i = 0; i < _particleSystems.Length; i++)
                _particleSystems[i].Position = _body.Position + _template.ParticleSystems[i].Position;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            foreach (ParticleSystem particleSystem in _particleSystems)
                gameEntityManager.Remove(particleSystem);
            foreach (SpikeSet spikeSet in _spikeSets)
                spikeSet.Dispose();
            DisposeRenderables(_renderables);
            DisposeRenderables(_glowRenderables);
            DisposeRenderables(_debriRenderables);
            DisposeRenderables(_lanternRenderables);
            _body.Dispose();
            _initialized = false;
        }

        private Renderable[] AddRenderables(
            IRenderableTemplate[] templates,
            SceneDepth depth)
        {
            if (templates == null)
                return new Renderable[0];
            Renderable[] renderables = new Renderable[templates.Length];
            for (int i = 0; i < templates.Length; i++)
                renderables[i] = _context.Scene.Add(templates[i], depth);
            return renderables;
        }

        private static void DisposeRenderables(
            Renderable[] renderables)
        {
            foreach (Renderable renderable in renderables)
                renderable.Dispose();
        }
    }
}
