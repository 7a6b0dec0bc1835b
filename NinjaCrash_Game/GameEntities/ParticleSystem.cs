/*
 * Runs a particle effect in draw updates. Particles live in a ring buffer sized for one lifetime's
 * worth of spawns; each update disposes expired ones from the oldest end, ages and moves the rest
 * under constant acceleration, fades them near the end of life and spawns new ones. A spawn credit
 * grows by SpawnRate × elapsed and each whole unit spawns one particle; Start primes the credit to
 * 1 so a particle appears on the next update, and Stop zeroes it. The emitter template's type
 * picks a ring, line-segment or box emitter.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class ParticleSystem : IGameEntity
    {
        private readonly GameContext _context;
        private readonly IEmitter _emitter;
        private bool _initialized;
        /// <summary>
        /// May be set before Initialize; Initialize then starts spawning only if it is true.
        /// </summary>
        private bool _enabled;

        static ParticleSystem()
        {
            _random = new Random();
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            if (_enabled)
                Start();
            _initialized = true;
        }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        /// <summary>
        /// Drops the particle at First, the oldest, and advances First with wraparound.
        /// </summary>
        private void DisposeParticle()
        {
            _particles.Renderables[_particles.First].Dispose();
            _particles.Count--;
            _particles.First++;
            _particles.First %= _particles.Capacity;
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Before Initialize only the flag changes; afterwards a real change starts or
                // stops spawning.
                if (_initialized && value != _enabled)
                {
                    if (value)
                        Start();
                    else
                        Stop();
                }
                _enabled = value;
            }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }

        private static readonly Random _random;
        private readonly ParticleSystemTemplate.ParticlesTemplate _template;
        private Particles _particles;
        private Vector2 _position;
        /// <summary>
        /// Fractional spawns carried between updates.
        /// </summary>
        private float _spawnCredit;

        public ParticleSystem(GameContext context, ParticleSystemTemplate template)
        {
            _context = context;
            _template = template.Particles;
            _position = template.Position;
            _enabled = true;
            var ring = template.Emitter as ParticleSystemTemplate.RingEmitterTemplate;
            var line = template.Emitter as ParticleSystemTemplate.LineSegmentEmitterTemplate;
            // Ring first, then line segment; any other template is cast to the box template.
            _emitter = ring != null ? new RingEmitter(ring) : line != null ? new LineSegmentEmitter(line) : (IEmitter)new BoxEmitter((ParticleSystemTemplate.BoxEmitterTemplate)template.Emitter);
            // Example: rate 10 per second and lifetime 1.5 s give ceil(15) + 1 = 16 slots.
            _particles = new Particles((int)Math.Ceiling(_template.SpawnRate * _template.LifeTime) + 1);
        }

        private void Start() { _spawnCredit = 1f; }

        private void Stop() { _spawnCredit = 0f; }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) { }

        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        {
            // The ref local aliases the field, so changes land in _particles itself.
            ref Particles p = ref _particles;
            // Particles are stored oldest first from First, so expired ones are all at the front
            // and the loop stops at the first survivor.
            while (p.Count > 0 && p.Ages[p.First] + elapsedSeconds >= _template.LifeTime)
                DisposeParticle();
            for (int n = 0; n < p.Count; n++)
            {
                // Maps the n-th live particle to its slot in the ring.
                int i = (p.First + n) % p.Capacity;
                p.Ages[i] += elapsedSeconds;
                // Velocity is updated before position, so the new velocity moves the particle this
                // step.
                p.Velocities[i] += _template.Acceleration * elapsedSeconds;
                p.Positions[i] += p.Velocities[i] * elapsedSeconds;
                UpdateRenderable(i);
            }
            // Example: rate 10, 0.25 s, credit 0.5 gives 3.0, so three particles spawn and the
            // credit ends at 0.
            if (_enabled)
                for (_spawnCredit += _template.SpawnRate * elapsedSeconds; _spawnCredit >= 1f; _spawnCredit -= 1f)
                    SpawnParticle();
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            while (_particles.Count > 0)
                DisposeParticle();
            _initialized = false;
        }

        private void SpawnParticle()
        {
            ref Particles p = ref _particles;
            // A full buffer evicts the oldest particle to make room.
            if (p.Count == p.Capacity)
                DisposeParticle();
            // The slot just after the newest particle.
            int i = (p.First + p.Count++) % p.Capacity;
            _emitter.Emit(out Vector2 offset, out p.Velocities[i]);
            p.Positions[i] = _position + offset;
            p.Ages[i] = 0f;
            // Each particle gets a random renderable from the template.
            p.Renderables[i] = _context.Scene.Add(_template.Renderables[_random.Next(_template.Renderables.Length)], _template.SceneDepth);
            UpdateRenderable(i);
        }

        private void UpdateRenderable(int i)
        {
            _particles.Renderables[i].Position = _particles.Positions[i] * GameConstants.PixelsPerMeter;
            // Alpha falls from 1 to 0 over the last FadeDuration seconds: lifetime 2, fade 0.5,
            // age 1.75 gives 0.5.
            if (_template.FadeDuration > 0f)
                _particles.Renderables[i].Color = new Vector4(1f, 1f, 1f, MathHelper.Clamp((_template.LifeTime - _particles.Ages[i]) / _template.FadeDuration, 0f, 1f));
        }

        private interface IEmitter { void Emit(out Vector2 position, out Vector2 velocity); }

        private abstract class AbstractEmitter<TTemplate> : IEmitter
        {
            protected readonly TTemplate _template;

            protected AbstractEmitter(TTemplate template) { _template = template; }

            public abstract void Emit(out Vector2 position, out Vector2 velocity);

            /// <summary>
            /// Each axis is drawn separately between its min and max.
            /// </summary>
            protected static Vector2 NextVector(Vector2 min, Vector2 max)
            {
                return new Vector2(_random.NextFloat(min.X, max.X), _random.NextFloat(min.Y, max.Y));
            }
        }
    }
}
