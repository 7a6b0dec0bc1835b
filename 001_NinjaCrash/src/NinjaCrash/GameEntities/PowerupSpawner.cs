using NinjaCrash.Time;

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
    }
}
