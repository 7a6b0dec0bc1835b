/*
 * Holds content parameters for directional spikes: a collision radius and a required impact effect
 * sprite.
 */
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class DirectionalSpikeParameters {

		public float CollisionVolumeRadius;

		[ContentSerializer(AllowNull = false)]
		public SpriteInstanceTemplate SpikeImpactEffect;

	}
}
