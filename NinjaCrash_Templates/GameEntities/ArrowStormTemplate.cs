/*
 * Configures an arrow storm hazard: how many arrows drop, where and how often they spawn, their
 * body, sprite and fall speed, and nested warning and solid-impact settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.GameEntities
{
	public sealed class ArrowStormTemplate : IGameEntityTemplate
	{
		public int ArrowCount;
		public Vector4 SpawnRegion;
		public Vector2 SpawnPeriodRange;
		public float AdditionalDelayToFirstSpawn;
		public BodyTemplate ArrowBody;
		public SpriteInstanceTemplate ArrowSprite;
		public float FallSpeed;
		public WarningParameters Warning;
		public ImpactSolidParameters ImpactSolid;

		/// <summary>
		/// Looks the entity type up by its assembly-qualified name on every read, so this assembly
		/// needs no compile-time reference to NinjaCrash_Game. With throwOnError set, a missing
		/// assembly or renamed type throws instead of returning null.
		/// </summary>
		System.Type IGameEntityTemplate.GameEntityType => System.Type.GetType
		(
			"NinjaCrash.Game.GameEntities.Hazards.ArrowStorm, NinjaCrash_Game",
			throwOnError: true
		);

		public struct ImpactSolidParameters
		{
			public SoundEffectTemplate SoundEffect;
		}

		public struct WarningParameters
		{
			public IRenderableTemplate Renderable;
			public SoundEffectTemplate SoundEffect;
			public float Duration;
			public float BlinkRate;
		}
	}
}
