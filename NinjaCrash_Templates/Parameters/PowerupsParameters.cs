/*
 * Holds content parameters for powerups: a shared radius, spawner timing and expiry flash
 * settings, and a per-type table giving trial availability, sprite, pickup message, optional
 * pickup sound and spawn probability.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class PowerupsParameters {

		public float Radius;



		/// <summary>
		/// This is a class, not a struct, so dictionary values are references, and changing one
		/// changes the entry stored in Powerups.
		/// </summary>
		public sealed class PowerupParameters {

			public bool AvailableInTrial;

			public SpriteInstanceTemplate Sprite;

			public string MessageOnPickup;

			/// <summary>
			/// Optional means that when the element is missing, the field keeps its default of
			/// null.
			/// </summary>
			[ContentSerializer(Optional = true)]
			public SoundEffectTemplate SoundOnPickup;

			public float SpawnProbability;
		}

		public struct SpawnerParameters {
			
			/// <summary>
			/// Min and max pairs are used for respawn and expire delays, each bounding a range.
			/// </summary>
			public float MinRespawnDelay;

			public float MaxRespawnDelay;

			public float MinSpawnDistance;

			public SpriteInstanceTemplate SpawnEffect;

			public float MinExpireDelay;

			public float MaxExpireDelay;

			public float ExpireFlashDuration;

			public float ExpireFlashPeriod;
		}
		public SpawnerParameters Spawner;

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public Dictionary<PowerupType, PowerupParameters> Powerups;
	}
}
