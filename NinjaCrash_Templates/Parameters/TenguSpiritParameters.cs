/*
 * Configures the tengu spirit: a required body and sprite, a lifetime range, and a block of tuning
 * for each behaviour: spawning, following its owner, chasing, attacking, fading and steering
 * around platforms. The spawn, chase and attack sounds are marked non-null, so the content must
 * supply all three.
 */
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class TenguSpiritParameters
	{
		[ContentSerializer ( AllowNull = false )]
		public BodyTemplate Body;

		[ContentSerializer ( AllowNull = false )]
		public SpriteInstanceTemplate Sprite;

		public float MinLifetime, MaxLifetime;
		public SpawningParameters Spawning;
		public FollowingOwnerParameters FollowingOwner;
		public ChasingParameters Chasing;
		public AttackingParameters Attacking;
		public FadingParameters Fading;
		public PlatformNavigationParameters PlatformNavigation;

		public struct AttackingParameters
		{
			[ContentSerializer ( AllowNull = false )]
			public SoundEffectTemplate SoundEffect;
		}

		public struct ChasingParameters
		{
			[ContentSerializer ( AllowNull = false )]
			public SoundEffectTemplate SoundEffect;

			public float MaximumSpeed;
			public float MaximumAcceleration;
			public float MaximumPredictionTime;
		}

		public struct FadingParameters
		{
			public float Duration;
		}

		public struct FollowingOwnerParameters
		{
			public float MaximumSpeed;
			public float MaximumAcceleration;
			public float MinimumDistanceFromOwner;
			public float MinimumDistanceForMaxSpeed;
			public float InverseTimeToTarget;
			public float MaximumPredictionTime;
			public ProximityWatchParameters PersonalWatch;
			public ProximityWatchParameters OwnerWatch;

			/// <summary>
			/// Used twice, once for the spirit's own watch and once for its owner's. Each use has
			/// its own radius, chase chance per second and chase duration range.
			/// </summary>
			public struct ProximityWatchParameters
			{
				public float Radius;
				public float ChaseProbabilityPerSecond;
				public float MinimumChaseDuration;
				public float MaximumChaseDuration;
			}
		}

		public struct PlatformNavigationParameters
		{
			public float LookAheadDistance;
			public float LookAheadFanAngle;
			public float LookAheadFanLength;
			public float KeepAwayDistance;
		}

		public struct SpawningParameters
		{
			[ContentSerializer ( AllowNull = false )]
			public SoundEffectTemplate SoundEffect;
		}
	}
}
