/*
 * Holds content data for a bat swarm entity: how bats spawn, how fast they move, how they
 * oscillate, how long they live and how they are drawn, plus how long the swarm sleeps and runs.
 * The game entity class is found at runtime from its assembly-qualified name rather than from a
 * type reference.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.GameEntities {

	public sealed class BatSwarmTemplate: IGameEntityTemplate {

		public struct BatParameters {
			public struct OscillationParameters {
				public float MaxAmplitude;

				public float MinPeriod;

				public float MaxPeriod;
			}

			public float SpawnRate;

			public Rectangle SpawnRegion;

			public float MinSpeed;

			public float MaxSpeed;

			public float LifeTime;

			public OscillationParameters Oscillation;

			public SceneDepth SceneDepth;

			/// <summary>
			/// AllowNull = false makes the content serializer reject content in which this array is
			/// null, though an empty array is still accepted.
			/// </summary>
			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			[ContentSerializer(AllowNull = false)]
			public IRenderableTemplate[] Renderables;
		}

		public BatParameters Bats;

		public float SleepDuration;

		public float RunDuration;

		Type IGameEntityTemplate.GameEntityType {
			get {
				
				// Passing true makes Type.GetType throw, rather than return null, when the named
				// type or its assembly cannot be found, so a mismatched name fails as soon as this
				// property is read.
				return Type.GetType("NinjaCrash.Game.GameEntities.BatSwarm, NinjaCrash_Game", true);
			}
		}
	}
}
