using NinjaCrash.Time;
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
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

        private void SpawnPowerup() { _spawnPowerup = true; }

        void IGameEntity.Initialize(GameEntityManager gameObjectManager)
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
        private static readonly Random _random = new Random();
        private readonly PowerupSpawnerTemplate _template;
        private readonly PowerupsParameters _parameters;

        public PowerupSpawner(
            GameContext context,
            PowerupSpawnerTemplate template)
        {
            _context = context;
            _template = template;
            _parameters = context.Content.Load<PowerupsParameters>("gameparameters#" + ParametersAssetName);
        }

        private void QueueSpawnPowerup()
        {
            PowerupsParameters.SpawnerParameters spawner = _parameters.Spawner;
            _context.Timeline.AddEvent(SpawnPowerup, _random.NextFloat(spawner.MinRespawnDelay, spawner.MaxRespawnDelay));
        }

        // One powerup at a time: a collected one leaves the world, and the next is queued once the current one is collected or has expired.
        void IGameEntity.PreWorldStepUpdate(
            float elapsedSeconds)
        {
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

            Vector2? position = ChooseSpawnPosition();
            PowerupType? type = ChoosePowerupType();
            if (position == null || type == null)
            {
                QueueSpawnPowerup();
                return;
            }
            _currentPowerup = new Powerup(_context, type.Value, position.Value, _parameters);
            _context.GameEntities.Add(_currentPowerup);
            _context.GameEntities.Add(new StationaryEffect(_context, _parameters.Spawner.SpawnEffect, SceneDepth.Effects, position.Value));
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager)
        {
            _context.Timeline.CancelAll(SpawnPowerup);
            if (_currentPowerup != null)
                gameEntityManager.Remove(_currentPowerup);
            _currentPowerup = null;
            _initialized = false;
        }

        // A spawn position far enough from every living ninja.
        private Vector2? ChooseSpawnPosition()
        {
            List<Vector2> candidates = new List<Vector2>();
            foreach (Vector2 position in _template.SpawnPositions)
            {
                bool farEnough = true;
                foreach (Body body in _context.World.BodyList)
                {
                    Ninja ninja = body.UserData as Ninja;
                    if (ninja != null && !ninja.IsDead && Vector2.Distance(ninja.Position, position) < _parameters.Spawner.MinSpawnDistance)
                        farEnough = false;
                }
                if (farEnough)
                    candidates.Add(position);
            }
            if (candidates.Count == 0)
                return null;
            return candidates[_random.Next(candidates.Count)];
        }

        // Picks a powerup by its spawn probability among those available (only the trial ones in trial mode).
        private PowerupType? ChoosePowerupType()
        {
            bool trial = Guide.IsTrialMode;
            float total = 0f;
            foreach (KeyValuePair<PowerupType, PowerupsParameters.PowerupParameters> entry in _parameters.Powerups)
            {
                if (!trial || entry.Value.AvailableInTrial)
                    total += entry.Value.SpawnProbability;
            }
            float choice = _random.NextFloat(total);
            foreach (KeyValuePair<PowerupType, PowerupsParameters.PowerupParameters> entry in _parameters.Powerups)
            {
                if (trial && !entry.Value.AvailableInTrial)
                    continue;
                choice -= entry.Value.SpawnProbability;
                if (choice < 0f)
                    return entry.Key;
            }
            return null;
        }
    }
}
