/*
 * Holds content parameters for progress tracking. These include per-skill goals and the difficulty
 * levels that unlock the level identified by ChaosVoidKey and the character at
 * SenseiCharacterIndex. Each skill has its own small struct, so its settings stay grouped under
 * one element in content. The weapons and protection skills take lists of powerup types, and every
 * other skill takes a single target count.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;


namespace NinjaCrash.Templates.Parameters {

	public sealed class GameProgressTrackerParameters {

		public NinjaSkillsParameters NinjaSkills;

		/// <summary>
		/// Identifies which level is unlocked once DifficultyLevelToUnlockChaosVoid is reached.
		/// </summary>
		public LevelId ChaosVoidKey;

		public int DifficultyLevelToUnlockChaosVoid;

		/// <summary>
		/// Index of the character unlocked at DifficultyLevelToUnlockSensei.
		/// </summary>
		public int SenseiCharacterIndex;

		public int DifficultyLevelToUnlockSensei;


		[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
		public struct NinjaSkillsParameters {

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct WeaponsExpertParameters {

				/// <summary>
				/// AllowNull = false means content must supply this list, though the serializer
				/// still accepts an empty one.
				/// </summary>
				[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
				[ContentSerializer(AllowNull = false)]
				public PowerupType[] WeaponPowerups;
			}
			public WeaponsExpertParameters WeaponsExpert;

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct AlwaysUseProtectionParameters {

				[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
				[ContentSerializer(AllowNull = false)]
				public PowerupType[] DefensivePowerups;
			}
			public AlwaysUseProtectionParameters AlwaysUseProtection;

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct MasterOfExplodingParameters {

				public int TargetBombKillCount;
			}
			public MasterOfExplodingParameters MasterOfExploding;

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct LanternHunterParameters {

				public int TargetLanternCollectCount;
			}
			public LanternHunterParameters LanternHunter;

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct ButtonMasherParameters {

				/// <summary>
				/// Counts lanterns built, which is separate from the collect count used by
				/// LanternHunter.
				/// </summary>
				public int TargetLanternBuildCount;
			}
			public ButtonMasherParameters ButtonMasher;

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct ModernArtParameters {

				public int TargetKillCount;
			}
			public ModernArtParameters ModernArt;

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct ShogunOfTheSkyParameters {

				/// <summary>
				/// Counts only free-for-all wins, while BigLaat below counts multiplayer matches.
				/// </summary>
				public int TargetFreeForAllWinCount;
			}
			public ShogunOfTheSkyParameters ShogunOfTheSky;

			[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
			public struct BigLaatParameters {

				public int TargetMultiplayerMatchCount;
			}
			public BigLaatParameters BigLaat;
		}

		
	}
}
