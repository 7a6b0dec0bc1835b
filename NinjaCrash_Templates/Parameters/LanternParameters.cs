/*
 * Holds content parameters for lanterns: a physics body, separate flotation forces for attached
 * and unattached lanterns, renderables, a tether, a burst effect, and the iron lantern variant's
 * renderables and sounds.
 */
using System.Diagnostics.CodeAnalysis;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class LanternParameters {

		public BodyTemplate Body;
		
		/// <summary>
		/// Used while the lantern is attached, with UnattachedFlotationForce as the alternative, so
		/// the two values let the pulls differ.
		/// </summary>
		public float AttachedFlotationForce;

		public float UnattachedFlotationForce;

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public IRenderableTemplate[] Renderables;


		public struct TetherParameters {
			
			public IRenderableTemplate Renderable;

			public float Length;

			/// <summary>
			/// A factor applied to Length, not an absolute distance: with Length 100 and factor
			/// 1.5, the threshold would be 150.
			/// </summary>
			public float MaxStretchFactorBeforeLanternNoClip;
		}
		public TetherParameters Tether;


		public struct BurstParameters {
			
			public SpriteInstanceTemplate Sprite;

			public SoundEffectTemplate Sound;
		}
		public BurstParameters Burst;


		public struct IronLanternParameters {
			
			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public IRenderableTemplate[] Renderables;

			public SoundEffectTemplate DamagedSound;

			public SoundEffectTemplate DestroyedSound;
		}
		public IronLanternParameters IronLantern;
	}
}
