/*
 * Ambient bat flights that alternate between a sleep phase and a run phase. While the swarm runs,
 * spawn credit grows with SpawnRate, and each whole unit of credit becomes a bat placed at random
 * in the template's spawn region. Every bat flies sideways at its own speed while bobbing on a
 * sine wave, until its lifetime runs out. Positions are set directly on the renderables with no
 * meter conversion, so the region, speeds and amplitudes are in scene units.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using System.Collections.Generic;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class BatSwarm : IGameEntity {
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

        static BatSwarm() {
            _random = new Random();
        }

        private static readonly Random _random;
        private readonly BatSwarmTemplate _template;
        private readonly List<Bat> _bats = new();
        private bool _running;
        private float _phaseTimeRemaining;
        /// <summary>
        /// Fractional bats, carried over from one frame to the next.
        /// </summary>
        private float _spawnCredit;

        public BatSwarm(GameContext context, BatSwarmTemplate template) {
            _context = context;
            _template = template;
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _phaseTimeRemaining = _template.SleepDuration;
            _initialized = true;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            _phaseTimeRemaining -= elapsedSeconds;
            if (_phaseTimeRemaining <= 0f) {
                _running = !_running;
                // The += keeps the overshoot, so a frame that crosses the boundary shortens the
                // next phase by the same amount. The toggle happens before spawning, so the first
                // running frame can already spawn.
                _phaseTimeRemaining += _running ? _template.RunDuration : _template.SleepDuration;
                _spawnCredit = 0f;
            }
            // Example: a SpawnRate of 3 per second at 1/60 s per frame adds 0.05 each frame, so a
            // bat appears every 20 frames. A long frame can spawn several bats.
            if (_running)
                for (_spawnCredit += _template.Bats.SpawnRate * elapsedSeconds; _spawnCredit >= 1f; _spawnCredit -= 1f)
                    SpawnBat();
            // The loop runs backwards so that RemoveAt does not skip the next bat.
            for (int i = _bats.Count - 1; i >= 0; i--) {
                var bat = _bats[i];
                bat.Age += elapsedSeconds;
                // A bat past its lifetime is disposed. Otherwise its y is altitude + amplitude ×
                // sin(2π × age / period); for example, a period of 2 s at an age of 0.5 s is a
                // quarter cycle, the top of the wave.
                if (bat.Age >= _template.Bats.LifeTime) {
                    bat.Renderable.Dispose();
                    _bats.RemoveAt(i);
                }
                else
                    bat.Renderable.Position = new Vector2(bat.Renderable.Position.X + bat.Speed * elapsedSeconds, bat.Altitude + bat.OscillationAmplitude * MathF.Sin(MathHelper.TwoPi * bat.Age / bat.OscillationPeriod));
            }
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _bats.ForEach(b => b.Renderable.Dispose());
            _initialized = false;
        }

        private void SpawnBat() {
            var parameters = _template.Bats;
            var region = parameters.SpawnRegion;
            float x = _random.NextFloat(region.Left, region.Right);
            var bat = new Bat {
                Altitude = _random.NextFloat(region.Top, region.Bottom),
                Speed = _random.NextFloat(parameters.MinSpeed, parameters.MaxSpeed),
                OscillationAmplitude = _random.NextFloat(parameters.Oscillation.MaxAmplitude),
                OscillationPeriod = _random.NextFloat(parameters.Oscillation.MinPeriod, parameters.Oscillation.MaxPeriod),
                Renderable = _context.Scene.Add(parameters.Renderables[_random.Next(parameters.Renderables.Length)], parameters.SceneDepth),
            };
            // Bats with a negative speed fly left, so their image is mirrored.
            bat.Renderable.FlipHorizontally = bat.Speed < 0f;
            bat.Renderable.Position = new Vector2(x, bat.Altitude);
            _bats.Add(bat);
        }

        private class Bat {
            public float Altitude;
            public float Speed;
            public float Age;
            public float OscillationAmplitude;
            public float OscillationPeriod;
            public Renderable Renderable;
        }
    }
}
