/*
 * Configures the Cheddarmancer boss: one required sprite and a block of settings for each
 * behaviour, namely waiting, panicking, throwing fireballs, building lanterns and aerial fighting.
 * Panicking, fireball throwing and aerial fighting each hold their own Difficulties array, which
 * must not be null. Waiting and lantern building have single fixed values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class CheddarmancerParameters
	{
		[ContentSerializer ( AllowNull = false )]
		public SpriteInstanceTemplate Sprite;

		public WaitingParameters Waiting;
		public PanickingParameters Panicking;
		public ThrowingFireballsParameters ThrowingFireballs;
		public BuildingLanternsParameters BuildingLanterns;
		public AerialFightingParameters AerialFighting;

		public struct AerialFightingParameters
		{
			public float SpawnAltitude,
			             MinSpawnPositionX,
			             MaxSpawnPositionX,
			             DelayBeforeFirstFireball;

			[ContentSerializer ( AllowNull = false )]
			public DifficultyParameters[] Difficulties;

			public struct DifficultyParameters
			{
				public float
					MinDelayBetweenFireballs,
					MaxDelayBetweenFireballs;

				/// <summary>
				/// Optional, so a difficulty entry that leaves it out gets false.
				/// </summary>
				[ContentSerializer ( Optional = true )]
				public bool TenguSpirit;
			}
		}

		public struct BuildingLanternsParameters
		{
			public float BuildDuration;

			[ContentSerializer ( AllowNull = false )]
			public string Animation;
			/// <summary>
			/// Reuses the floating platform's oscillation template from the game entity templates
			/// instead of defining its own.
			/// </summary>
			public FloatingPlatformTemplate.OscillationTemplate PlatformOscillation;
			public float DropDuration, DropSpeed;
		}

		public struct PanickingParameters
		{
			[ContentSerializer ( AllowNull = false )]
			public string Animation;

			public float RunSpeed;

			[ContentSerializer ( AllowNull = false )]
			public DifficultyParameters[] Difficulties;

			public struct DifficultyParameters
			{
				public float MinDuration, MaxDuration;
			}
		}

		public struct ThrowingFireballsParameters
		{
			/// <summary>
			/// The attribute applies to both fields declared on this line, so neither animation
			/// name may be null.
			/// </summary>
			[ContentSerializer ( AllowNull = false )]
			public string VerticalThrowAnimation, DiagonalThrowAnimation;

			public SoundEffectTemplate SoundEffect;

			public float
				MinThrowAngle,
				EndDiagonalAngle,
				SpawnDistance,
				MaxAngleDeviation,
				BigFireballProbability;

			[ContentSerializer ( AllowNull = false )]
			public DifficultyParameters[] Difficulties;

			public struct DifficultyParameters
			{
				public float DelayBetweenThrows;
				public float MinDuration, MaxDuration;
			}
		}

		public struct WaitingParameters
		{
			[ContentSerializer ( AllowNull = false )]
			public string Animation;
			public float Duration;
		}
	}
}
