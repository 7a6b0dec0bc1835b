/*
 * Holds content parameters for a fireball: a required physics body and renderable, a speed, and an
 * explosion made of a required sprite and a sound effect.
 */
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class FireballParameters {

		[ContentSerializer(AllowNull = false)]
		public BodyTemplate Body;
		
		public float Speed;

		[ContentSerializer(AllowNull = false)]
		public IRenderableTemplate Renderable;

		public ExplosionParameters Explosion;

		public struct ExplosionParameters {

			/// <summary>
			/// The explosion sprite must be present, but its sound effect has no AllowNull
			/// restriction.
			/// </summary>
			[ContentSerializer(AllowNull = false)]
			public SpriteInstanceTemplate Sprite;

			public SoundEffectTemplate SoundEffect;
		}
	}
}
