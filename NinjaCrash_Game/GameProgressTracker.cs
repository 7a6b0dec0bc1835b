/*
 * Tracks one player's achievement progress and saves it per signed-in profile: counters, one-off
 * feats, and bit sets of unlocked skills, used powerups and played or completed levels. A static
 * array indexed by PlayerIndex holds one tracker per signed-in gamer. Each tracker is created on
 * sign-in with its saved file loaded, and dropped on sign-out after saving. Game code reports
 * events through the On… methods, which update fields and call OnProgress. OnProgress marks the
 * tracker as changed and unlocks any skill whose progress has reached its target. Transfer reads
 * or writes every field in one fixed order through the same code path, so the file format follows
 * the order of its calls.
 */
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

        /// <summary>
        /// Written first in the file and compared on load; a file holding another value is ignored.
        /// </summary>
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

        /// <summary>
        /// One slot per PlayerIndex, null while that player is signed out.
        /// </summary>
        private static readonly GameProgressTracker[] _trackers = new GameProgressTracker[GameConstants.PlayerCount];
        private static GameProgressTrackerParameters _parameters;
        private static NinjaParameters _ninjaParameters;
        private static bool _clearProgress;

        public static event EventHandler<GameProgressTracker, EventArgs> NinjaSkillUnlocked, LevelUnlocked, CharacterUnlocked;

        private readonly PlayerIndex _playerIndex;
        // Bit sets by NinjaSkill, PowerupType and LevelId.
        private int _unlockedNinjaSkills, _recentlyUnlockedNinjaSkills, _usedPowerups, _playedLevels, _completedCampaignLevels;
        /// <summary>
        /// −1 until the Cheddarmancer level is completed; after that, the highest difficulty
        /// completed there.
        /// </summary>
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
            // Gamers already signed in when Initialize runs get their trackers here; later
            // sign-ins go through the handler.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers) {
                Add(gamer.PlayerIndex);
            }
        }

        private static void SignedInGamer_SignedIn(object sender, SignedInEventArgs e) {
            Add(e.Gamer.PlayerIndex);
        }

        private static void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e) {
            // Saves every tracker with unsaved changes, not only the leaving one, before dropping
            // it.
            SaveAll();
            _trackers[(int)e.Gamer.PlayerIndex].Dispose();
            _trackers[(int)e.Gamer.PlayerIndex] = null;
        }

        private static void Add(PlayerIndex playerIndex) {
            GameProgressTracker tracker = new GameProgressTracker(playerIndex);
            // With clearProgress, the default values are written over the saved file instead of
            // loading it.
            tracker.Transfer(_clearProgress);
            _trackers[(int)playerIndex] = tracker;
        }

        public static GameProgressTracker FromPlayerIndex(PlayerIndex playerIndex) {
            return _trackers[(int)playerIndex];
        }

        public static void SaveAll() {
            foreach (GameProgressTracker tracker in _trackers) {
                // Trackers with no changes since their last save are skipped.
                if (tracker != null && tracker.IsUpdated) {
                    tracker.Save();
                }
            }
        }

        /// <summary>
        /// Counts the set bits; for example, 0b1011 gives 3.
        /// </summary>
        public int UnlockedNinjaSkillCount => BitOperations.PopCount((uint)_unlockedNinjaSkills);
        /// <summary>
        /// Example: a required level of 1 needs the Cheddarmancer level completed at difficulty 1
        /// or higher.
        /// </summary>
        public bool IsChaosVoidUnlocked => _campaignCompletedDifficultyLevel >= _parameters.DifficultyLevelToUnlockChaosVoid;
        public bool IsSenseiUnlocked => _campaignCompletedDifficultyLevel >= _parameters.DifficultyLevelToUnlockSensei;
        public bool IsNinjaSkillUnlocked(NinjaSkill skill) => IsSet(_unlockedNinjaSkills, (int)skill);
        public bool IsNinjaSkillRecentlyUnlocked(NinjaSkill skill) => IsSet(_recentlyUnlockedNinjaSkills, (int)skill);
        public bool IsLevelCompleted(LevelId level) => IsSet(_completedCampaignLevels, (int)level);
        /// <summary>
        /// Example: bits 0b0100 with index 2 give true.
        /// </summary>
        private static bool IsSet(int bits, int index) => (bits & 1 << index) != 0;
        private static int Flag(bool flag) => flag ? 1 : 0;

        public void ClearRecentlyUnlockedNinjaSkills() {
            // Marks the tracker as changed only if something was actually cleared.
            _updated |= _recentlyUnlockedNinjaSkills != 0;
            _recentlyUnlockedNinjaSkills = 0;
        }

        public bool IsLevelUnlocked(LevelId level, LevelSelectParameters.LevelParameters parameters) {
            // The Chaos Void key depends on campaign difficulty. Other levels unlock when their
            // corresponding level is completed.
            return parameters.UnlockedAtStart || (level == _parameters.ChaosVoidKey ? IsChaosVoidUnlocked
                : parameters.CorrespondingLevel.HasValue && IsLevelCompleted(parameters.CorrespondingLevel.Value));
        }

        public bool IsCharacterUnlocked(int characterIndex) {
            var character = _ninjaParameters.Characters[characterIndex];
            // A null LevelsUnlockedBy list counts as false, through the == true test.
            return character.UnlockedAtStart || (characterIndex == _parameters.SenseiCharacterIndex && IsSenseiUnlocked)
                || character.LevelsUnlockedBy?.Any(IsLevelCompleted) == true;
        }

        /// <summary>
        /// Scans every character, so it always reflects the current unlocks.
        /// </summary>
        private int UnlockedCharacterCount => Enumerable.Range(0, _ninjaParameters.Characters.Length).Count(IsCharacterUnlocked);

        // A feat counts 1 once achieved, against a target of 1; the other skills count up to their own target.
        public int GetNinjaSkillProgress(NinjaSkill skill, out int target) {
            var p = _parameters.NinjaSkills;
            target = 1;
            switch (skill) {
                // Set only by completing the Cheddarmancer level, at any difficulty.
                case NinjaSkill.MmmCheese: return Flag(_campaignCompletedDifficultyLevel >= 0);
                case NinjaSkill.TwoNinjasStrikeBack: return Flag(_campaignLevelCompletedWithTwoNinjas);
                case NinjaSkill.NinjasAssemble: return Flag(_fourPlayerMatchCompleted);
                case NinjaSkill.AirJitsu: return Flag(_killedEnemyWhilstFalling);
                case NinjaSkill.CrashProof: return Flag(_campaignLevelCompletedWithoutCrashing);
                case NinjaSkill.WeaponsExpert:
                    target = p.WeaponsExpert.WeaponPowerups.Length;
                    // Counts the powerups in the list whose bit is set. Math.Min caps the result
                    // at the list length.
                    return Math.Min(p.WeaponsExpert.WeaponPowerups.Count(IsPowerupUsed), target);
                case NinjaSkill.AlwaysUseProtection:
                    target = p.AlwaysUseProtection.DefensivePowerups.Length;
                    return Math.Min(p.AlwaysUseProtection.DefensivePowerups.Count(IsPowerupUsed), target);
                case NinjaSkill.MasterOfExploding: return Flag(_bombMultiKillAchieved);
                case NinjaSkill.LanternHunter:
                    target = p.LanternHunter.TargetLanternCollectCount;
                    return Math.Min(_lanternCollectCount, target);
                case NinjaSkill.ButtonMasher:
                    target = p.ButtonMasher.TargetLanternBuildCount;
                    return Math.Min(_lanternBuildCount, target);
                case NinjaSkill.ModernArt:
                    target = p.ModernArt.TargetKillCount;
                    return Math.Min(_enemyKillCount, target);
                case NinjaSkill.WellTravelled:
                    // One bit per level up to ChaosVoid, so the target is ChaosVoid's value plus
                    // 1.
                    target = (int)LevelId.ChaosVoid + 1;
                    return Math.Min(BitOperations.PopCount((uint)_playedLevels), target);
                case NinjaSkill.DoubleTeamYall: return Flag(_twoOnTwoTeamMatchWon);
                case NinjaSkill.ShogunOfTheSky:
                    target = p.ShogunOfTheSky.TargetFreeForAllWinCount;
                    return Math.Min(_freeForAllMatchWonCount, target);
                case NinjaSkill.AdaptAndSurvive: return Flag(_survivedSuddenDeath);
                case NinjaSkill.SuperiorNinja: return Flag(_greatestKillMultiplierAchieved);
                case NinjaSkill.DownButNotOut: return Flag(_killedEnemyWhilstGroundedWithNoLanterns);
                case NinjaSkill.Kamikaze: return Flag(_kamikazeKillAchieved);
                case NinjaSkill.InsultToInjury: return Flag(_kickedFallingEnemy);
                case NinjaSkill.BigLaat:
                    target = p.BigLaat.TargetMultiplayerMatchCount;
                    return Math.Min(_multiplayerMatchCompletedCount, target);
            }
            // Reached only for values outside the switch, such as NinjaSkill.Count.
            throw new ArgumentOutOfRangeException("skill");
        }

        private bool IsPowerupUsed(PowerupType powerup) {
            return IsSet(_usedPowerups, (int)powerup);
        }

        public void OnLanternBuilt() { _lanternBuildCount++; OnProgress(); }
        public void OnLanternCollected() { _lanternCollectCount++; OnProgress(); }
        public void OnEnemyKilled() { _enemyKillCount++; OnProgress(); }
        public void OnEnemyKilledWhilstFalling() { _killedEnemyWhilstFalling = true; OnProgress(); }
        public void OnEnemyKilledWhilstGroundedWithNoLanterns() { _killedEnemyWhilstGroundedWithNoLanterns = true; OnProgress(); }
        public void OnFallingEnemyKicked() { _kickedFallingEnemy = true; OnProgress(); }
        public void OnKamikazeKill() { _kamikazeKillAchieved = true; OnProgress(); }
        public void OnGreatestKillMultiplierAchieved() { _greatestKillMultiplierAchieved = true; OnProgress(); }
        /// <summary>
        /// One bit per powerup type, so using the same powerup again changes nothing.
        /// </summary>
        public void OnPowerupUsed(PowerupType powerup) { _usedPowerups |= 1 << (int)powerup; OnProgress(); }
        public void OnSuddenDeathSurvived() { _survivedSuddenDeath = true; OnProgress(); }
        public void OnFreeForAllMatchWon() { _freeForAllMatchWonCount++; OnProgress(); }
        public void OnTwoOnTwoTeamMatchWon() { _twoOnTwoTeamMatchWon = true; OnProgress(); }

        public void OnEnemiesKilledByOneBomb(int killCount) {
            // Below the target kill count, nothing is recorded and no skills are checked.
            if (killCount >= _parameters.NinjaSkills.MasterOfExploding.TargetBombKillCount) {
                _bombMultiKillAchieved = true;
                OnProgress();
            }
        }

        public void OnMultiplayerMatchCompleted(LevelId level, int playerCount) {
            _multiplayerMatchCompletedCount++;
            _playedLevels |= 1 << (int)level;
            // The |= keeps the flag set once any match with four or more players is completed.
            _fourPlayerMatchCompleted |= playerCount >= 4;
            OnProgress();
        }

        public void OnCampaignLevelCompleted(LevelId level, int difficultyLevel, int ninjaCount, bool crashed) {
            // Read before any change, so that the unlocks this completion causes can be detected.
            bool firstCompletion = !IsLevelCompleted(level), chaosVoidUnlocked = IsChaosVoidUnlocked;
            int characterCount = UnlockedCharacterCount;
            _playedLevels |= 1 << (int)level;
            _completedCampaignLevels |= 1 << (int)level;
            _campaignLevelCompletedWithoutCrashing |= !crashed;
            _campaignLevelCompletedWithTwoNinjas |= ninjaCount >= 2;
            // Only the Cheddarmancer level raises the completed difficulty, and it never lowers
            // it.
            if (level == LevelId.Cheddarmancer) {
                _campaignCompletedDifficultyLevel = Math.Max(_campaignCompletedDifficultyLevel, difficultyLevel);
            }
            // Skills are updated before the unlock events fire.
            OnProgress();
            // Raised on the first completion of any level other than Cheddarmancer, or when Chaos
            // Void has just become unlocked.
            if ((firstCompletion && level != LevelId.Cheddarmancer) || (!chaosVoidUnlocked && IsChaosVoidUnlocked)) {
                LevelUnlocked?.Invoke(this, EventArgs.Empty);
            }
            // Raises one event per newly unlocked character; for example, 4 characters before and
            // 6 after give two events.
            for (int i = UnlockedCharacterCount; i > characterCount; i--) {
                CharacterUnlocked?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnProgress() {
            _updated = true;
            // Checks every skill up to the Count sentinel. A skill that is already unlocked is
            // never rechecked.
            for (NinjaSkill skill = 0; skill < NinjaSkill.Count; skill++) {
                if (!IsNinjaSkillUnlocked(skill) && GetNinjaSkillProgress(skill, out int target) >= target) {
                    _unlockedNinjaSkills |= 1 << (int)skill;
                    // The recent bit stays set until ClearRecentlyUnlockedNinjaSkills is called.
                    _recentlyUnlockedNinjaSkills |= 1 << (int)skill;
                    NinjaSkillUnlocked?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Save() {
            // Writes even when nothing has changed; SaveAll is the path that checks IsUpdated.
            Transfer(true);
            _updated = false;
        }

        private void Transfer(bool save) {
            // Asks for this player's storage device, waiting synchronously for the result. With no
            // device, nothing is read or written.
            StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(_playerIndex, null, null));
            if (device == null) {
                return;
            }
            using (StorageContainer container = device.EndOpenContainer(device.BeginOpenContainer(StorageContainerName, null, null))) {
                // Loading when there is no file leaves every field at its default.
                if (!save && !container.FileExists(FileName)) {
                    return;
                }
                // Saving creates or replaces the file; loading opens the existing file.
                using (Stream stream = save ? container.CreateFile(FileName) : container.OpenFile(FileName, FileMode.Open)) {
                    // Both wrap the same stream, but only the one matching the direction is used.
                    BinaryReader reader = new BinaryReader(stream);
                    BinaryWriter writer = new BinaryWriter(stream);
                    void TransferInt(ref int value) {
                        if (save) {
                            writer.Write(value);
                        } else {
                            value = reader.ReadInt32();
                        }
                    }
                    void TransferBool(ref bool value) {
                        if (save) {
                            writer.Write(value);
                        } else {
                            value = reader.ReadBoolean();
                        }
                    }
                    int version = Version;
                    // Saving writes the current version; loading replaces the local value with the
                    // file's.
                    TransferInt(ref version);
                    // A mismatch stops the load before any field is read, leaving the defaults in
                    // place.
                    if (version != Version) {
                        return;
                    }
                    // The order below is the file layout. Any change to the order or to the set of
                    // fields needs a new Version, so that older files are rejected rather than
                    // misread.
                    TransferInt(ref _lanternBuildCount);
                    TransferInt(ref _lanternCollectCount);
                    TransferInt(ref _enemyKillCount);
                    TransferInt(ref _freeForAllMatchWonCount);
                    TransferInt(ref _multiplayerMatchCompletedCount);
                    TransferBool(ref _greatestKillMultiplierAchieved);
                    TransferBool(ref _campaignLevelCompletedWithoutCrashing);
                    TransferBool(ref _bombMultiKillAchieved);
                    TransferBool(ref _twoOnTwoTeamMatchWon);
                    TransferBool(ref _survivedSuddenDeath);
                    TransferBool(ref _kickedFallingEnemy);
                    TransferBool(ref _killedEnemyWhilstGroundedWithNoLanterns);
                    TransferBool(ref _killedEnemyWhilstFalling);
                    TransferInt(ref _unlockedNinjaSkills);
                    TransferInt(ref _recentlyUnlockedNinjaSkills);
                    TransferInt(ref _usedPowerups);
                    TransferInt(ref _playedLevels);
                    TransferInt(ref _completedCampaignLevels);
                    TransferInt(ref _campaignCompletedDifficultyLevel);
                    TransferBool(ref _fourPlayerMatchCompleted);
                    TransferBool(ref _campaignLevelCompletedWithTwoNinjas);
                    TransferBool(ref _kamikazeKillAchieved);
                }
            }
        }
    }
}
