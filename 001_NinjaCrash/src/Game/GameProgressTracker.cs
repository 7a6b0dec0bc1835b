using System;
using System.IO;
using System.Linq;
using System.Numerics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game {
    internal sealed partial class GameProgressTracker {
        private const string StorageContainerName = "Game Progress";
        private const string FileName = "gameprogress.bin";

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

        private const string ParametersAssetName = "gameparameters#parameters\\gameprogresstracker";

        private static readonly GameProgressTracker[] _trackers = new GameProgressTracker[4];
        private static GameProgressTrackerParameters _parameters;
        private static NinjaParameters _ninjaParameters;
        private static bool _clearProgress;

        public static event EventHandler<GameProgressTracker, EventArgs> NinjaSkillUnlocked, LevelUnlocked, CharacterUnlocked;

        private readonly PlayerIndex _playerIndex;
        // Bit sets by NinjaSkill, PowerupType and LevelId.
        private int _unlockedNinjaSkills, _recentlyUnlockedNinjaSkills, _usedPowerups, _playedLevels, _completedCampaignLevels;
        private int _campaignCompletedDifficultyLevel = -1;
        private bool _fourPlayerMatchCompleted, _campaignLevelCompletedWithTwoNinjas, _kamikazeKillAchieved;

        private GameProgressTracker(PlayerIndex playerIndex) {
            _playerIndex = playerIndex;
        }

        public static void Initialize(ContentManager content, bool clearProgress) {
            _parameters = content.Load<GameProgressTrackerParameters>(ParametersAssetName);
            _ninjaParameters = content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            _clearProgress = clearProgress;
            // Once per game: a later game in the same process takes over the handlers.
            SignedInGamer.SignedIn -= SignedInGamer_SignedIn;
            SignedInGamer.SignedIn += SignedInGamer_SignedIn;
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;
            SignedInGamer.SignedOut += SignedInGamer_SignedOut;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers) {
                Add(gamer.PlayerIndex);
            }
        }

        private static void SignedInGamer_SignedIn(object sender, SignedInEventArgs e) {
            Add(e.Gamer.PlayerIndex);
        }

        private static void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e) {
            SaveAll();
            _trackers[(int)e.Gamer.PlayerIndex].Dispose();
            _trackers[(int)e.Gamer.PlayerIndex] = null;
        }

        private static void Add(PlayerIndex playerIndex) {
            GameProgressTracker tracker = new GameProgressTracker(playerIndex);
            tracker.Transfer(_clearProgress);
            _trackers[(int)playerIndex] = tracker;
        }

        public static GameProgressTracker FromPlayerIndex(PlayerIndex playerIndex) {
            return _trackers[(int)playerIndex];
        }

        public static void SaveAll() {
            foreach (GameProgressTracker tracker in _trackers) {
                if (tracker != null && tracker.IsUpdated) {
                    tracker.Save();
                }
            }
        }

        public int UnlockedNinjaSkillCount => BitOperations.PopCount((uint)_unlockedNinjaSkills);
        public bool IsChaosVoidUnlocked => _campaignCompletedDifficultyLevel >= _parameters.DifficultyLevelToUnlockChaosVoid;
        public bool IsSenseiUnlocked => _campaignCompletedDifficultyLevel >= _parameters.DifficultyLevelToUnlockSensei;
        public bool IsNinjaSkillUnlocked(NinjaSkill skill) => IsSet(_unlockedNinjaSkills, (int)skill);
        public bool IsNinjaSkillRecentlyUnlocked(NinjaSkill skill) => IsSet(_recentlyUnlockedNinjaSkills, (int)skill);
        public bool IsLevelCompleted(LevelId level) => IsSet(_completedCampaignLevels, (int)level);
        private static bool IsSet(int bits, int index) => (bits & 1 << index) != 0;
        private static int Flag(bool flag) => flag ? 1 : 0;

        public void ClearRecentlyUnlockedNinjaSkills() {
            _updated |= _recentlyUnlockedNinjaSkills != 0;
            _recentlyUnlockedNinjaSkills = 0;
        }

        public bool IsLevelUnlocked(LevelId level, LevelSelectParameters.LevelParameters parameters) {
            return parameters.UnlockedAtStart || (level == _parameters.ChaosVoidKey ? IsChaosVoidUnlocked
                : parameters.CorrespondingLevel.HasValue && IsLevelCompleted(parameters.CorrespondingLevel.Value));
        }

        public bool IsCharacterUnlocked(int characterIndex) {
            var character = _ninjaParameters.Characters[characterIndex];
            return character.UnlockedAtStart || (characterIndex == _parameters.SenseiCharacterIndex && IsSenseiUnlocked)
                || character.LevelsUnlockedBy?.Any(IsLevelCompleted) == true;
        }

        private int UnlockedCharacterCount => Enumerable.Range(0, _ninjaParameters.Characters.Length).Count(IsCharacterUnlocked);

        public int GetNinjaSkillProgress(NinjaSkill skill, out int target) {
            var p = _parameters.NinjaSkills;
            PowerupType[] weapons = p.WeaponsExpert.WeaponPowerups, defences = p.AlwaysUseProtection.DefensivePowerups;
            Func<PowerupType, bool> used = powerup => IsSet(_usedPowerups, (int)powerup);
            int[] progress = { Flag(_campaignCompletedDifficultyLevel >= 0), Flag(_campaignLevelCompletedWithTwoNinjas),
                Flag(_fourPlayerMatchCompleted), Flag(_killedEnemyWhilstFalling), Flag(_campaignLevelCompletedWithoutCrashing),
                weapons.Count(used), defences.Count(used), Flag(_bombMultiKillAchieved), _lanternCollectCount, _lanternBuildCount,
                _enemyKillCount, BitOperations.PopCount((uint)_playedLevels), Flag(_twoOnTwoTeamMatchWon), _freeForAllMatchWonCount,
                Flag(_survivedSuddenDeath), Flag(_greatestKillMultiplierAchieved), Flag(_killedEnemyWhilstGroundedWithNoLanterns),
                Flag(_kamikazeKillAchieved), Flag(_kickedFallingEnemy), _multiplayerMatchCompletedCount };
            int[] targets = { 1, 1, 1, 1, 1, weapons.Length, defences.Length, 1, p.LanternHunter.TargetLanternCollectCount,
                p.ButtonMasher.TargetLanternBuildCount, p.ModernArt.TargetKillCount, (int)LevelId.ChaosVoid + 1, 1,
                p.ShogunOfTheSky.TargetFreeForAllWinCount, 1, 1, 1, 1, 1, p.BigLaat.TargetMultiplayerMatchCount };
            target = targets[(int)skill];
            return Math.Min(progress[(int)skill], target);
        }

        public void OnLanternBuilt() { _lanternBuildCount++; OnProgress(); }
        public void OnLanternCollected() { _lanternCollectCount++; OnProgress(); }
        public void OnEnemyKilled() { _enemyKillCount++; OnProgress(); }
        public void OnEnemyKilledWhilstFalling() { _killedEnemyWhilstFalling = true; OnProgress(); }
        public void OnEnemyKilledWhilstGroundedWithNoLanterns() { _killedEnemyWhilstGroundedWithNoLanterns = true; OnProgress(); }
        public void OnFallingEnemyKicked() { _kickedFallingEnemy = true; OnProgress(); }
        public void OnKamikazeKill() { _kamikazeKillAchieved = true; OnProgress(); }
        public void OnGreatestKillMultiplierAchieved() { _greatestKillMultiplierAchieved = true; OnProgress(); }
        public void OnPowerupUsed(PowerupType powerup) { _usedPowerups |= 1 << (int)powerup; OnProgress(); }
        public void OnSuddenDeathSurvived() { _survivedSuddenDeath = true; OnProgress(); }
        public void OnFreeForAllMatchWon() { _freeForAllMatchWonCount++; OnProgress(); }
        public void OnTwoOnTwoTeamMatchWon() { _twoOnTwoTeamMatchWon = true; OnProgress(); }

        public void OnEnemiesKilledByOneBomb(int killCount) {
            if (killCount >= _parameters.NinjaSkills.MasterOfExploding.TargetBombKillCount) {
                _bombMultiKillAchieved = true;
                OnProgress();
            }
        }

        public void OnMultiplayerMatchCompleted(LevelId level, int playerCount) {
            _multiplayerMatchCompletedCount++;
            _playedLevels |= 1 << (int)level;
            _fourPlayerMatchCompleted |= playerCount >= 4;
            OnProgress();
        }

        public void OnCampaignLevelCompleted(LevelId level, int difficultyLevel, int ninjaCount, bool crashed) {
            bool firstCompletion = !IsLevelCompleted(level), chaosVoidUnlocked = IsChaosVoidUnlocked;
            int characterCount = UnlockedCharacterCount;
            _playedLevels |= 1 << (int)level;
            _completedCampaignLevels |= 1 << (int)level;
            _campaignLevelCompletedWithoutCrashing |= !crashed;
            _campaignLevelCompletedWithTwoNinjas |= ninjaCount >= 2;
            if (level == LevelId.Cheddarmancer) {
                _campaignCompletedDifficultyLevel = Math.Max(_campaignCompletedDifficultyLevel, difficultyLevel);
            }
            OnProgress();
            if ((firstCompletion && level != LevelId.Cheddarmancer) || (!chaosVoidUnlocked && IsChaosVoidUnlocked)) {
                LevelUnlocked?.Invoke(this, EventArgs.Empty);
            }
            for (int i = UnlockedCharacterCount; i > characterCount; i--) {
                CharacterUnlocked?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnProgress() {
            _updated = true;
            for (NinjaSkill skill = 0; skill < NinjaSkill.Count; skill++) {
                if (!IsNinjaSkillUnlocked(skill) && GetNinjaSkillProgress(skill, out int target) >= target) {
                    _unlockedNinjaSkills |= 1 << (int)skill;
                    _recentlyUnlockedNinjaSkills |= 1 << (int)skill;
                    NinjaSkillUnlocked?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Save() {
            Transfer(true);
            _updated = false;
        }

        private void Transfer(bool save) {
            StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(_playerIndex, null, null));
            using (StorageContainer container = device.EndOpenContainer(device.BeginOpenContainer(StorageContainerName, null, null))) {
                if (!save && !container.FileExists(FileName)) {
                    return;
                }
                using (Stream stream = save ? container.CreateFile(FileName) : container.OpenFile(FileName, FileMode.Open)) {
                    BinaryReader reader = new BinaryReader(stream);
                    BinaryWriter writer = new BinaryWriter(stream);
                    void I(ref int value) { if (save) writer.Write(value); else value = reader.ReadInt32(); }
                    void B(ref bool value) { if (save) writer.Write(value); else value = reader.ReadBoolean(); }
                    int version = Version;
                    I(ref version);
                    if (version != Version) {
                        return;
                    }
                    I(ref _lanternBuildCount); I(ref _lanternCollectCount); I(ref _enemyKillCount);
                    I(ref _freeForAllMatchWonCount); I(ref _multiplayerMatchCompletedCount);
                    B(ref _greatestKillMultiplierAchieved); B(ref _campaignLevelCompletedWithoutCrashing);
                    B(ref _bombMultiKillAchieved); B(ref _twoOnTwoTeamMatchWon); B(ref _survivedSuddenDeath);
                    B(ref _kickedFallingEnemy); B(ref _killedEnemyWhilstGroundedWithNoLanterns);
                    B(ref _killedEnemyWhilstFalling); I(ref _unlockedNinjaSkills); I(ref _recentlyUnlockedNinjaSkills);
                    I(ref _usedPowerups); I(ref _playedLevels); I(ref _completedCampaignLevels);
                    I(ref _campaignCompletedDifficultyLevel); B(ref _fourPlayerMatchCompleted);
                    B(ref _campaignLevelCompletedWithTwoNinjas); B(ref _kamikazeKillAchieved);
                }
            }
        }
    }
}
