/*
 * Describes one level as read from content: its key, music, backgrounds and foregrounds, spawn
 * points, world wrapping and the game entities to create, plus separate campaign and multiplayer
 * setups. Optional fields keep their initializers when left out of the XML, so MusicVolume and
 * DelayToEndLevelFactor stay at 1 and Foregrounds stays an empty array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates
{
	public sealed class LevelTemplate
	{
		public LevelId Key;

		[ContentSerializer ( AllowNull = false )]
		public string MusicAssetName;

		[ContentSerializer ( AllowNull = false )]
		public IRenderableTemplate[] Backgrounds;

		/// <summary>
		/// Optional with no initializer, so a level that names no effect leaves this null.
		/// </summary>
		[ContentSerializer ( Optional = true )]
		public string PostProcessEffect;

		[ContentSerializer ( AllowNull = false )]
		public Vector2[] SpawnPoints;

		/// <summary>
		/// Leaving it out keeps world wrapping off, since false is the default for bool.
		/// </summary>
		[ContentSerializer ( Optional = true )]
		public bool VerticalWorldWrap;

		[ContentSerializer ( AllowNull = false )]
		public IGameEntityTemplate[] GameEntities;

		public CampaignParameters Campaign;
		public MultiplayerParameters Multiplayer;

		[ContentSerializer ( Optional = true )]
		public float MusicVolume = 1f;

		[ContentSerializer ( Optional = true )]
		public float DelayToEndLevelFactor = 1f;

		/// <summary>
		/// Because the default is an empty array, readers can iterate without a null check when a
		/// level has no foregrounds.
		/// </summary>
		[ContentSerializer ( Optional = true, AllowNull = false )]
		public IRenderableTemplate[] Foregrounds = new IRenderableTemplate[0];

		public struct CampaignParameters
		{
			public int
				Player1StartPointIndex,
				Player2StartPointIndex;

			public int[] EnemyStartPointIndices;
			public float MinEnemySpawnAltitude, MaxEnemySpawnAltitude;

			/// <summary>
			/// These are nullable, so a bound that is left out stays null instead of becoming 0.
			/// </summary>
			[ContentSerializer ( Optional = true )]
			public float? MaxAiAltitude, MinAiAltitude;

			/// <summary>
			/// Each entry appears as a DifficultyLevel element directly inside the Campaign
			/// element, with no wrapper element for the array itself.
			/// </summary>
			[ContentSerializer ( AllowNull = false, FlattenContent = true, CollectionItemName = "DifficultyLevel" )]
			public DifficultyLevelParameters[] DifficultyLevels;

			public struct DifficultyLevelParameters
			{
				public int MaxSimultaneousEnemies;

				/// <summary>
				/// Uses the same flattened layout, with each entry written as an EnemyProfile
				/// element inside its DifficultyLevel.
				/// </summary>
				[ContentSerializer ( AllowNull = false, FlattenContent = true, CollectionItemName = "EnemyProfile" )]
				public EnemyProfile[] EnemyProfiles;
				public int[] Enemies;

				public struct EnemyProfile
				{
					public float Aptitude;
					public int CharacterIndex, LanternCount;

					[ContentSerializer ( Optional = true )]
					public PowerupType? AutoActivatePowerup;

					[ContentSerializer ( Optional = true )]
					public bool TenguSpirit;
				}
			}
		}

		public struct MultiplayerParameters
		{
			public int
				NinjaStartPoint1Index,
				NinjaStartPoint2Index,
				UndeadStartPoint1Index,
				UndeadStartPoint2Index;
		}
	}
}
