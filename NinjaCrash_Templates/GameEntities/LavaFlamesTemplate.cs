/*
 * Holds content data for a lava flames hazard: the altitude and horizontal range where flames
 * appear, the minimum and maximum spawn times, and the physics body, sprite and eruption sound for
 * each flame. Embers are optional, and the hazard class is resolved by name at runtime.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.GameEntities {

	public sealed class LavaFlamesTemplate: IGameEntityTemplate {

		public float Altitude;

		public float RangeStart;

		public float RangeEnd;

		public float MinSpawnTime;

		public float MaxSpawnTime;

		public BodyTemplate FlameBody;

		public SpriteInstanceTemplate FlameSprite;

		public SoundEffectTemplate FireEruptionSoundEffect;

		/// <summary>
		/// Optional on a nullable struct means that when the element is absent, Embers stays null,
		/// so readers must check HasValue before using Duration or ParticleSystem.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public EmbersTemplate? Embers;

		Type IGameEntityTemplate.GameEntityType {
			get {

				return Type.GetType("NinjaCrash.Game.GameEntities.Hazards.LavaFlames, NinjaCrash_Game", true);
			}
		}


		[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Not currently used.")]
		public struct EmbersTemplate {
			
			public float Duration;

			/// <summary>
			/// When Embers is present, its particle system must be supplied, because the serializer
			/// rejects null here.
			/// </summary>
			[ContentSerializer(AllowNull = false)]
			public ParticleSystemTemplate ParticleSystem;
		}
	}
}
