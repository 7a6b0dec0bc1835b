/*
 * Holds content data for a spikes hazard: its position, scene depth and renderable, a collision
 * radius, and a list of sharp points, mapped by name to the game's Spikes class.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.GameEntities {

	public sealed class SpikesTemplate: IGameEntityTemplate {

		public Vector2 Position;
		
		public SceneDepth SceneDepth;

		public IRenderableTemplate Renderable;

		public float CollisionVolumeRadius;

		public Vector2[] SharpPoints;

		Type IGameEntityTemplate.GameEntityType {
			get {
				
				return Type.GetType("NinjaCrash.Game.GameEntities.Hazards.Spikes, NinjaCrash_Game", true);
			}
		}
	}
}
