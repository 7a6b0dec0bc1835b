/*
 * Holds the body, sprite, sound and radius that describe an explosion.
 */
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class ExplosionParameters
	{
		public BodyTemplate Body;
		public SpriteInstanceTemplate Sprite;
		public SoundEffectTemplate SoundEffect;
		public float Radius;
	}
}
