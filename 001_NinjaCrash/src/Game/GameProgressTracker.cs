using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game {
    internal sealed partial class GameProgressTracker {
        private const string StorageContainerName = "";
        private const string FileName = "";

        private const int Version = 2;

        private int _lanternBuildCount;
        private int _lanternCollectCount;
        private int _enemyKillCount;
        private int _freeForAllMatchWonCount;
        private int _multiplayerMatchCompletedCount;
        private bool _greatestKillMultiplierAchieved;
        private bool _campaignLevelCompletedWithoutCrashing;
        private bool _bombMultiKillAchieved;
        private bool _twoOnTwoTeamMatchWon;
        private bool _survivedSuddenDeath;
        private bool _kickedFallingEnemy;
        private bool _killedEnemyWhilstGroundedWithNoLanterns;
        private bool _killedEnemyWhilstFalling;

        private bool _updated;
        private bool _disposed;

        public bool IsDisposed {
            get {
                return _disposed;
            }
        }

        private void Dispose() {
            _disposed = true;
        }

        public PlayerIndex PlayerIndex {
            get {
                return _playerIndex;
            }
        }

        public bool IsUpdated {
            get {
                return _updated;
            }
        }
    }
}
