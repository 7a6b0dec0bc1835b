using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Time;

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
    }
}
