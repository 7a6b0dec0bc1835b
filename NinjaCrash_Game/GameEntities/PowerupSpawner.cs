/*
 * Keeps at most one spawned powerup in play. A random timeline delay sets a flag, and the next
 * PreWorldStepUpdate places a weighted random powerup at a random spawn point away from living
 * ninjas. When that powerup is collected or disposed, the spawner plays its pickup sound if it was
 * collected, forgets it and queues the next delay.
 */
using NinjaCrash.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class PowerupSpawner : IGameEntity
    {
        private readonly GameContext _context;
        private Powerup _currentPowerup;
        private bool _spawnPowerup;
        private bool _initialized;

        /// <summary>
        /// Timeline callback that only raises the flag; the spawn itself happens in
        /// PreWorldStepUpdate.
        /// </summary>
        private void SpawnPowerup() { _spawnPowerup = true; }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager)
        {
            _spawnPowerup = false;
            QueueSpawnPowerup();
            _initialized = true;
        }

        public bool IsDisposed
        {
            get { return !_initialized; }
        }

        void IGameEntity.PostWorldStepUpdate(
            float elapsedSeconds)
        { }
        
        void IGameEntity.PreSceneDrawUpdate(
            float elapsedSeconds)
        { }

        private const string ParametersAssetName = "parameters\\powerups";
        private readonly PowerupSpawnerTemplate _template;
        private readonly PowerupsParameters _parameters;

        public PowerupSpawner(GameContext context, PowerupSpawnerTemplate template)
        {
            _context = context;
            _template = template;
            _parameters = context.Content.Load<PowerupsParameters>("gameparameters#" + ParametersAssetName);
        }

        private void QueueSpawnPowerup() { _context.Timeline.AddEvent(SpawnPowerup, Random.Shared.NextFloat(_parameters.Spawner.MinRespawnDelay, _parameters.Spawner.MaxRespawnDelay)); }

        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
            // A collected powerup is removed here along with its sound; one disposed by other
            // means is only forgotten.
            if (_currentPowerup != null && (_currentPowerup.IsCollected || _currentPowerup.IsDisposed))
            {
                if (_currentPowerup.IsCollected)
                {
                    _context.Audio.Play(_parameters.Powerups[_currentPowerup.Type].SoundOnPickup);
                    _context.GameEntities.Remove(_currentPowerup);
                }
                _currentPowerup = null;
                QueueSpawnPowerup();
            }
            if (!_spawnPowerup)
                return;
            _spawnPowerup = false;
            // Works on a copy, so the template's list is left as it is.
            var positions = new List<Vector2>(_template.SpawnPositions);
            // Points within MinSpawnDistance of any living ninja are excluded.
            foreach (var body in _context.World.BodyList)
                if (body.UserData is Ninja ninja && !ninja.IsDead)
                    positions.RemoveAll(p => Vector2.Distance(ninja.Position, p) < _parameters.Spawner.MinSpawnDistance);
            if (positions.Count > 0)
            {
                Vector2 position = positions[Random.Shared.Next(positions.Count)];
                // Trial mode limits the choice to powerups marked AvailableInTrial.
                var entries = _parameters.Powerups.Where(p => !Guide.IsTrialMode || p.Value.AvailableInTrial).ToList();
                // Roulette pick over the weights. Example: weights 1 and 3 with a draw of 2.5 give
                // 1.5 after the first and -1.5 after the second, so the second is chosen.
                float choice = Random.Shared.NextFloat(entries.Sum(p => p.Value.SpawnProbability));
                foreach (var entry in entries)
                    if ((choice -= entry.Value.SpawnProbability) < 0f)
                    {
                        _currentPowerup = new Powerup(_context, entry.Key, position, _parameters);
                        _context.GameEntities.Add(_currentPowerup);
                        _context.GameEntities.Add(new StationaryEffect(_context, _parameters.Spawner.SpawnEffect, SceneDepth.Effects, position));
                        return;
                    }
            }
            // Reached when no point was free or no entry was chosen; the attempt is queued again.
            QueueSpawnPowerup();
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            // Cancels the pending spawn and removes the live powerup with the spawner.
            _context.Timeline.CancelAll(SpawnPowerup);
            if (_currentPowerup != null)
                gameEntityManager.Remove(_currentPowerup);
            _initialized = false;
        }
    }
}
