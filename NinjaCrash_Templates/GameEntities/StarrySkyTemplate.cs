/*
 * Configures a starry sky between a start and an end altitude, with pause and blink timings and a
 * set of star renderables that share one scene depth.
 */
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.GameEntities
{
	public sealed class StarrySkyTemplate : IGameEntityTemplate
	{
		public float StartAltitude, EndAltitude, MinPause, MaxPause, BlinkDuration;
		public StarSpritesParameters StarSprites;

		System.Type IGameEntityTemplate.GameEntityType => System.Type.GetType
		(
			"NinjaCrash.Game.GameEntities.StarrySky, NinjaCrash_Game",
			throwOnError: true
		);

		public struct StarSpritesParameters
		{
			public SceneDepth SceneDepth;

			/// <summary>
			/// FlattenContent writes each renderable straight into the enclosing StarSprites
			/// element, with no Renderables element around them. AllowNull forbids a null array.
			/// </summary>
			[ContentSerializer ( AllowNull = false, FlattenContent = true )]
			public IRenderableTemplate[] Renderables;
		}
	}
}
