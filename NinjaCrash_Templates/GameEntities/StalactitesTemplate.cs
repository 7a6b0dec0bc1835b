/*
 * Configures a stalactites hazard: a period and a position, each with a maximum deviation, plus
 * nested settings for the falling stalactite and the rubble it leaves. Fields marked
 * AllowNull=false must hold a non-null value in the content XML. The sound effects carry no such
 * marker.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.GameEntities
{
	public sealed class StalactitesTemplate : IGameEntityTemplate
	{
		public float Period, MaxPeriodDeviation;
		public Vector2 Position, MaxPositionDeviation;
		public RubbleTemplate Rubble;
		public StalactiteTemplate Stalactite;

		System.Type IGameEntityTemplate.GameEntityType => System.Type.GetType
		(
			"NinjaCrash.Game.GameEntities.Stalactites, NinjaCrash_Game",
			throwOnError: true
		);

		public struct RubbleTemplate
		{
			public float Duration;

			[ContentSerializer ( AllowNull = false )]
			public ParticleSystemTemplate ParticleSystem;
			public SoundEffectTemplate SoundEffect;
		}

		public struct StalactiteTemplate
		{
			[ContentSerializer ( AllowNull = false )]
			public BodyTemplate Body;
			public Vector2 SpawnPositionOffset;
			public Vector2 InitialVelocity;
			public SceneDepth SceneDepth;

			[ContentSerializer ( AllowNull = false )]
			public IRenderableTemplate Renderable;
			public SoundEffectTemplate SoundEffect;
		}
	}
}
