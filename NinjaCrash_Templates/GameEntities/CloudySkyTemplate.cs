/*
 * Configures a cloudy sky: one wind speed and one altitude band shared by all clouds, plus a
 * density, respawn delay and renderable for each cloud. The entity type is looked up by name at
 * runtime.
 */
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.GameEntities
{
	public sealed class CloudySkyTemplate : IGameEntityTemplate
	{
		public float WindSpeed, MinimumAltitude, MaximumAltitude;
		public Cloud[] Clouds;

		System.Type IGameEntityTemplate.GameEntityType => System.Type.GetType
		(
			"NinjaCrash.Game.GameEntities.CloudySky, NinjaCrash_Game",
			throwOnError: true
		);

		public struct Cloud
		{
			public float Density, RespawnDelay;
			public IRenderableTemplate Renderable;
		}
	}
}
