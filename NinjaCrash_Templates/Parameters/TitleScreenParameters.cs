/*
 * Holds content parameters for the title screen: image names and positions for a background,
 * sword, ninja, crash graphic and blinking press start prompt. The ninja and crash graphics also
 * have an origin and a keyframed animation of scale and rotation.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;


namespace NinjaCrash.Templates.Parameters {

	public sealed class TitleScreenParameters {

		public BackgroundParameters Background;

		public SwordParameters Sword;

		public NinjaParameters Ninja;

		public CrashParameters Crash;

		public PressStartParameters PressStart;


		/// <summary>
		/// One keyframe sets the scale and rotation at a given Time.
		/// </summary>
		public struct AnimationKeyFrame {

			public float Time;
			
			public Vector2 Scale;

			public float Rotation;
		}

		public struct AnimationParameters {
			
			/// <summary>
			/// Keyframes are stored in content order, and nothing here sorts them by Time.
			/// </summary>
			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public AnimationKeyFrame[] KeyFrames;
		}

		public struct BackgroundParameters {
			
			public string Image;
		}

		public struct CrashParameters {
			
			public string Image;

			public Vector2 Position;

			public Vector2 Origin;

			public AnimationParameters Animation;
		}

		public struct NinjaParameters {
			
			public string Image;

			public Vector2 Position;

			public Vector2 Origin;

			public AnimationParameters Animation;
		}

		public struct PressStartParameters {
			
			public string Image;

			public Vector2 Position;

			public float BlinkPeriod;
		}

		public struct SwordParameters {
			
			public string Image;

			public Vector2 Position;
		}
	}
}
