using System;
using System.IO;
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

        public static event EventHandler<GameProgressTracker, EventArgs> NinjaSkillUnlocked;
        public static event EventHandler<GameProgressTracker, EventArgs> LevelUnlocked;
        public static event EventHandler<GameProgressTracker, EventArgs> CharacterUnlocked;

        private readonly PlayerIndex _playerIndex;

        // Bit sets: by NinjaSkill, by PowerupType and by LevelId.
        private int _unlockedNinjaSkills;
        private int _recentlyUnlockedNinjaSkills;
        private int _usedPowerups;
        private int _playedLevels;
        private int _completedCampaignLevels;
        private int _campaignCompletedDifficultyLevel = -1;
        private bool _fourPlayerMatchCompleted;
        private bool _campaignLevelCompletedWithTwoNinjas;
        private bool _kamikazeKillAchieved;

        private GameProgressTracker(PlayerIndex playerIndex) {
            _playerIndex = playerIndex;
        }

        // Call once the content exists: from then on every signed-in gamer has a tracker, loaded at sign-in and saved
        // at sign-out. clearProgress (-clearprogress) starts each gamer's progress afresh.
        public static void Initialize(ContentManager content, bool clearProgress) {
            _parameters = content.Load<GameProgressTrackerParameters>(ParametersAssetName);
            _ninjaParameters = content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            _clearProgress = clearProgress;
            SignedInGamer.SignedIn += SignedInGamer_SignedIn;
            SignedInGamer.SignedOut += SignedInGamer_SignedOut;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers) {
                Add(gamer.PlayerIndex);
            }
        }

        private static void SignedInGamer_SignedIn(object sender, SignedInEventArgs e) {
            Add(e.Gamer.PlayerIndex);
        }

        private static void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e) {
            GameProgressTracker tracker = _trackers[(int)e.Gamer.PlayerIndex];
            if (tracker.IsUpdated) {
                tracker.Save();
            }
            tracker.Dispose();
            _trackers[(int)e.Gamer.PlayerIndex] = null;
        }

        private static void Add(PlayerIndex playerIndex) {
            GameProgressTracker tracker = new GameProgressTracker(playerIndex);
            if (_clearProgress) {
                tracker.Reset();
            }
            else {
                tracker.Load();
            }
            _trackers[(int)playerIndex] = tracker;
        }

        // The tracker of the gamer signed in on that controller, or null.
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

        public int UnlockedNinjaSkillCount {
            get {
                return BitOperations.PopCount((uint)_unlockedNinjaSkills);
            }
        }

        public bool IsChaosVoidUnlocked {
            get {
                return _campaignCompletedDifficultyLevel >= _parameters.DifficultyLevelToUnlockChaosVoid;
            }
        }

        public bool IsSenseiUnlocked {
            get {
                return _campaignCompletedDifficultyLevel >= _parameters.DifficultyLevelToUnlockSensei;
            }
        }

        public bool IsNinjaSkillUnlocked(NinjaSkill skill) {
            return IsSet(_unlockedNinjaSkills, (int)skill);
        }

        public bool IsNinjaSkillRecentlyUnlocked(NinjaSkill skill) {
            return IsSet(_recentlyUnlockedNinjaSkills, (int)skill);
        }

        // The Ninja Skills screen has shown this gamer the skills unlocked since it last did.
        public void ClearRecentlyUnlockedNinjaSkills() {
            if (_recentlyUnlockedNinjaSkills != 0) {
                _recentlyUnlockedNinjaSkills = 0;
                _updated = true;
            }
        }

        // Campaign level completed at any difficulty.
        public bool IsLevelCompleted(LevelId level) {
            return IsSet(_completedCampaignLevels, (int)level);
        }

        // A level that is not unlocked at start opens when its corresponding campaign level is completed; the Chaos
        // Void opens when the campaign is completed at the difficulty its parameters name.
        public bool IsLevelUnlocked(LevelId level, LevelSelectParameters.LevelParameters parameters) {
            if (parameters.UnlockedAtStart) {
                return true;
            }
            if (level == _parameters.ChaosVoidKey) {
                return IsChaosVoidUnlocked;
            }
            return parameters.CorrespondingLevel.HasValue && IsLevelCompleted(parameters.CorrespondingLevel.Value);
        }

        public bool IsCharacterUnlocked(int characterIndex) {
            NinjaParameters.CharacterParameters character = _ninjaParameters.Characters[characterIndex];
            if (character.UnlockedAtStart || (characterIndex == _parameters.SenseiCharacterIndex && IsSenseiUnlocked)) {
                return true;
            }
            if (character.LevelsUnlockedBy != null) {
                foreach (LevelId level in character.LevelsUnlockedBy) {
                    if (IsLevelCompleted(level)) {
                        return true;
                    }
                }
            }
            return false;
        }

        // How far the gamer is towards a skill, out of target (1 for a skill won by one deed).
        public int GetNinjaSkillProgress(NinjaSkill skill, out int target) {
            GameProgressTrackerParameters.NinjaSkillsParameters skills = _parameters.NinjaSkills;
            target = 1;
            switch (skill) {
                case NinjaSkill.MmmCheese:
                    return Flag(_campaignCompletedDifficultyLevel >= 0);
                case NinjaSkill.TwoNinjasStrikeBack:
                    return Flag(_campaignLevelCompletedWithTwoNinjas);
                case NinjaSkill.NinjasAssemble:
                    return Flag(_fourPlayerMatchCompleted);
                case NinjaSkill.AirJitsu:
                    return Flag(_killedEnemyWhilstFalling);
                case NinjaSkill.CrashProof:
                    return Flag(_campaignLevelCompletedWithoutCrashing);
                case NinjaSkill.WeaponsExpert:
                    return CountUsedPowerups(skills.WeaponsExpert.WeaponPowerups, out target);
                case NinjaSkill.AlwaysUseProtection:
                    return CountUsedPowerups(skills.AlwaysUseProtection.DefensivePowerups, out target);
                case NinjaSkill.MasterOfExploding:
                    return Flag(_bombMultiKillAchieved);
                case NinjaSkill.LanternHunter:
                    return Count(_lanternCollectCount, skills.LanternHunter.TargetLanternCollectCount, out target);
                case NinjaSkill.ButtonMasher:
                    return Count(_lanternBuildCount, skills.ButtonMasher.TargetLanternBuildCount, out target);
                case NinjaSkill.ModernArt:
                    return Count(_enemyKillCount, skills.ModernArt.TargetKillCount, out target);
                case NinjaSkill.WellTravelled:
                    return Count(BitOperations.PopCount((uint)_playedLevels), (int)LevelId.ChaosVoid + 1, out target);
                case NinjaSkill.DoubleTeamYall:
                    return Flag(_twoOnTwoTeamMatchWon);
                case NinjaSkill.ShogunOfTheSky:
                    return Count(_freeForAllMatchWonCount, skills.ShogunOfTheSky.TargetFreeForAllWinCount, out target);
                case NinjaSkill.AdaptAndSurvive:
                    return Flag(_survivedSuddenDeath);
                case NinjaSkill.SuperiorNinja:
                    return Flag(_greatestKillMultiplierAchieved);
                case NinjaSkill.DownButNotOut:
                    return Flag(_killedEnemyWhilstGroundedWithNoLanterns);
                case NinjaSkill.Kamikaze:
                    return Flag(_kamikazeKillAchieved);
                case NinjaSkill.InsultToInjury:
                    return Flag(_kickedFallingEnemy);
                default:
                    return Count(_multiplayerMatchCompletedCount, skills.BigLaat.TargetMultiplayerMatchCount, out target);
            }
        }

        public void OnLanternBuilt() {
            _lanternBuildCount++;
            OnProgress();
        }

        public void OnLanternCollected() {
            _lanternCollectCount++;
            OnProgress();
        }

        public void OnEnemyKilled() {
            _enemyKillCount++;
            OnProgress();
        }

        public void OnEnemyKilledWhilstFalling() {
            _killedEnemyWhilstFalling = true;
            OnProgress();
        }

        public void OnEnemyKilledWhilstGroundedWithNoLanterns() {
            _killedEnemyWhilstGroundedWithNoLanterns = true;
            OnProgress();
        }

        public void OnFallingEnemyKicked() {
            _kickedFallingEnemy = true;
            OnProgress();
        }

        // killCount: enemies killed so far by one explosion of this gamer's bomb.
        public void OnEnemiesKilledByOneBomb(int killCount) {
            if (killCount >= _parameters.NinjaSkills.MasterOfExploding.TargetBombKillCount) {
                _bombMultiKillAchieved = true;
                OnProgress();
            }
        }

        // This gamer's own explosion killed an enemy and the gamer's ninja with it.
        public void OnKamikazeKill() {
            _kamikazeKillAchieved = true;
            OnProgress();
        }

        public void OnGreatestKillMultiplierAchieved() {
            _greatestKillMultiplierAchieved = true;
            OnProgress();
        }

        public void OnPowerupUsed(PowerupType powerup) {
            _usedPowerups |= 1 << (int)powerup;
            OnProgress();
        }

        public void OnSuddenDeathSurvived() {
            _survivedSuddenDeath = true;
            OnProgress();
        }

        public void OnFreeForAllMatchWon() {
            _freeForAllMatchWonCount++;
            OnProgress();
        }

        public void OnTwoOnTwoTeamMatchWon() {
            _twoOnTwoTeamMatchWon = true;
            OnProgress();
        }

        // playerCount: the human players who took part.
        public void OnMultiplayerMatchCompleted(LevelId level, int playerCount) {
            _multiplayerMatchCompletedCount++;
            _playedLevels |= 1 << (int)level;
            _fourPlayerMatchCompleted |= playerCount >= 4;
            OnProgress();
        }

        // ninjaCount: the players' ninjas in the level (two when a second player joined); crashed: this gamer's ninja
        // crashed at least once in the level.
        public void OnCampaignLevelCompleted(LevelId level, int difficultyLevel, int ninjaCount, bool crashed) {
            bool firstCompletion = !IsLevelCompleted(level);
            bool chaosVoidUnlocked = IsChaosVoidUnlocked;
            bool[] charactersUnlocked = new bool[_ninjaParameters.Characters.Length];
            for (int i = 0; i < charactersUnlocked.Length; i++) {
                charactersUnlocked[i] = IsCharacterUnlocked(i);
            }

            _playedLevels |= 1 << (int)level;
            _completedCampaignLevels |= 1 << (int)level;
            _campaignLevelCompletedWithoutCrashing |= !crashed;
            _campaignLevelCompletedWithTwoNinjas |= ninjaCount >= 2;
            if (level == LevelId.Cheddarmancer) {
                _campaignCompletedDifficultyLevel = Math.Max(_campaignCompletedDifficultyLevel, difficultyLevel);
            }
            OnProgress();

            // Each campaign level completed for the first time opens the next one, the last one the Chaos Void
            // when the difficulty was high enough.
            if ((firstCompletion && level != LevelId.Cheddarmancer) || (!chaosVoidUnlocked && IsChaosVoidUnlocked)) {
                Raise(LevelUnlocked);
            }
            for (int i = 0; i < charactersUnlocked.Length; i++) {
                if (!charactersUnlocked[i] && IsCharacterUnlocked(i)) {
                    Raise(CharacterUnlocked);
                }
            }
        }

        // Unlocks every skill whose target is now met.
        private void OnProgress() {
            _updated = true;
            for (NinjaSkill skill = 0; skill < NinjaSkill.Count; skill++) {
                int target;
                if (!IsNinjaSkillUnlocked(skill) && GetNinjaSkillProgress(skill, out target) >= target) {
                    _unlockedNinjaSkills |= 1 << (int)skill;
                    _recentlyUnlockedNinjaSkills |= 1 << (int)skill;
                    Raise(NinjaSkillUnlocked);
                }
            }
        }

        private void Raise(EventHandler<GameProgressTracker, EventArgs> handler) {
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        private int CountUsedPowerups(PowerupType[] powerups, out int target) {
            int count = 0;
            foreach (PowerupType powerup in powerups) {
                if (IsSet(_usedPowerups, (int)powerup)) {
                    count++;
                }
            }
            target = powerups.Length;
            return count;
        }

        private static int Count(int count, int targetCount, out int target) {
            target = targetCount;
            return Math.Min(count, targetCount);
        }

        private static int Flag(bool flag) {
            return flag ? 1 : 0;
        }

        private static bool IsSet(int bits, int index) {
            return (bits & (1 << index)) != 0;
        }

        public void Reset() {
            _lanternBuildCount = 0;
            _lanternCollectCount = 0;
            _enemyKillCount = 0;
            _freeForAllMatchWonCount = 0;
            _multiplayerMatchCompletedCount = 0;
            _greatestKillMultiplierAchieved = false;
            _campaignLevelCompletedWithoutCrashing = false;
            _bombMultiKillAchieved = false;
            _twoOnTwoTeamMatchWon = false;
            _survivedSuddenDeath = false;
            _kickedFallingEnemy = false;
            _killedEnemyWhilstGroundedWithNoLanterns = false;
            _killedEnemyWhilstFalling = false;
            _unlockedNinjaSkills = 0;
            _recentlyUnlockedNinjaSkills = 0;
            _usedPowerups = 0;
            _playedLevels = 0;
            _completedCampaignLevels = 0;
            _campaignCompletedDifficultyLevel = -1;
            _fourPlayerMatchCompleted = false;
            _campaignLevelCompletedWithTwoNinjas = false;
            _kamikazeKillAchieved = false;
            Save();
        }

        private StorageContainer OpenContainer() {
            StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(_playerIndex, null, null));
            return device.EndOpenContainer(device.BeginOpenContainer(StorageContainerName, null, null));
        }

        // Progress saved in another version's layout is not read: the gamer starts afresh.
        private void Load() {
            using (StorageContainer container = OpenContainer()) {
                if (!container.FileExists(FileName)) {
                    return;
                }
                using (BinaryReader reader = new BinaryReader(container.OpenFile(FileName, FileMode.Open))) {
                    if (reader.ReadInt32() != Version) {
                        return;
                    }
                    _lanternBuildCount = reader.ReadInt32();
                    _lanternCollectCount = reader.ReadInt32();
                    _enemyKillCount = reader.ReadInt32();
                    _freeForAllMatchWonCount = reader.ReadInt32();
                    _multiplayerMatchCompletedCount = reader.ReadInt32();
                    _greatestKillMultiplierAchieved = reader.ReadBoolean();
                    _campaignLevelCompletedWithoutCrashing = reader.ReadBoolean();
                    _bombMultiKillAchieved = reader.ReadBoolean();
                    _twoOnTwoTeamMatchWon = reader.ReadBoolean();
                    _survivedSuddenDeath = reader.ReadBoolean();
                    _kickedFallingEnemy = reader.ReadBoolean();
                    _killedEnemyWhilstGroundedWithNoLanterns = reader.ReadBoolean();
                    _killedEnemyWhilstFalling = reader.ReadBoolean();
                    _unlockedNinjaSkills = reader.ReadInt32();
                    _recentlyUnlockedNinjaSkills = reader.ReadInt32();
                    _usedPowerups = reader.ReadInt32();
                    _playedLevels = reader.ReadInt32();
                    _completedCampaignLevels = reader.ReadInt32();
                    _campaignCompletedDifficultyLevel = reader.ReadInt32();
                    _fourPlayerMatchCompleted = reader.ReadBoolean();
                    _campaignLevelCompletedWithTwoNinjas = reader.ReadBoolean();
                    _kamikazeKillAchieved = reader.ReadBoolean();
                }
            }
        }

        public void Save() {
            using (StorageContainer container = OpenContainer())
            using (BinaryWriter writer = new BinaryWriter(container.CreateFile(FileName))) {
                writer.Write(Version);
                writer.Write(_lanternBuildCount);
                writer.Write(_lanternCollectCount);
                writer.Write(_enemyKillCount);
                writer.Write(_freeForAllMatchWonCount);
                writer.Write(_multiplayerMatchCompletedCount);
                writer.Write(_greatestKillMultiplierAchieved);
                writer.Write(_campaignLevelCompletedWithoutCrashing);
                writer.Write(_bombMultiKillAchieved);
                writer.Write(_twoOnTwoTeamMatchWon);
                writer.Write(_survivedSuddenDeath);
                writer.Write(_kickedFallingEnemy);
                writer.Write(_killedEnemyWhilstGroundedWithNoLanterns);
                writer.Write(_killedEnemyWhilstFalling);
                writer.Write(_unlockedNinjaSkills);
                writer.Write(_recentlyUnlockedNinjaSkills);
                writer.Write(_usedPowerups);
                writer.Write(_playedLevels);
                writer.Write(_completedCampaignLevels);
                writer.Write(_campaignCompletedDifficultyLevel);
                writer.Write(_fourPlayerMatchCompleted);
                writer.Write(_campaignLevelCompletedWithTwoNinjas);
                writer.Write(_kamikazeKillAchieved);
            }
            _updated = false;
        }
    }
}
