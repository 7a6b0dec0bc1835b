/*
 * Holds content data for the ocean entity: a list of layers, each with its own horizontal speed,
 * vertical oscillation, scene depth, renderable and renderable count, and two splash effects, one
 * for ninjas and one miscellaneous, each pairing a sprite with a sound. The entity class is
 * resolved by name at runtime.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.GameEntities {

	public sealed class OceanTemplate: IGameEntityTemplate {

		public struct OscillationTemplate {
			
			public float MaximumDeviation;

			public float Frequency;
		}

		public struct LayerTemplate {
			
			public float HorizontalSpeed;

			public OscillationTemplate VerticalOscillation;
			
			public SceneDepth SceneDepth;

			public IRenderableTemplate Renderable;

			public int RenderableCount;
		}

		/// <summary>
		/// Each array entry is an independent layer, so layers with different speeds and depths can
		/// be stacked without sharing any settings.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public LayerTemplate[] Layers;

		public struct SplashEffectTemplate {

			public SpriteInstanceTemplate SpriteInstance;

			public SoundEffectTemplate SoundEffect;
		}

		public SplashEffectTemplate NinjaSplashEffect;

		public SplashEffectTemplate MiscSplashEffect;

		Type IGameEntityTemplate.GameEntityType {
			get {
				
				return Type.GetType("NinjaCrash.Game.GameEntities.Ocean, NinjaCrash_Game", true);
			}
		}
	}
}
