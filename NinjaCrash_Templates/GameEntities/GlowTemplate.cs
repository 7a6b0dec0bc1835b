/*
 * Holds content data for a glow effect entity: a renderable placed at a position and scene depth,
 * with a radius and a minimum strength, mapped by name to the game's Glow class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.GameEntities {

	public sealed class GlowTemplate: IGameEntityTemplate {

		public IRenderableTemplate Renderable;

		public SceneDepth SceneDepth;

		public Vector2 Position;
		
		public float Radius;

		public float MinStrength;


		Type IGameEntityTemplate.GameEntityType {
			get {

				return Type.GetType("NinjaCrash.Game.GameEntities.Effects.Glow, NinjaCrash_Game", true);
			}
		}
	}
}
