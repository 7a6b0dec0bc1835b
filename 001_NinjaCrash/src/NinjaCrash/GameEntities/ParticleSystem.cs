using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class ParticleSystem : IGameEntity
    {
        private readonly GameContext _context;
        private readonly IEmitter _emitter;
        private bool _initialized;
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
    }
}
