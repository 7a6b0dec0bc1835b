/*
 * Holds content parameters for the character select screens. These cover a team select stage with
 * background and foreground layers, per-player entries and blinking arrows, and an avatar select
 * stage with layers, player icons, an arrows renderable, ready, prompt and lock indicators, and a
 * tint for unavailable characters. Two separate blinking prompts, press start and insufficient
 * players, share one struct shape. The class only carries fields that the content serializer fills
 * in.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class CharacterSelectParameters {

		public struct TeamSelectArrowParameters {
			
			public IRenderableTemplate LeftArrowIcon;
			
			public IRenderableTemplate RightArrowIcon;
			
			public float BlinkRate;
		}
		public struct TeamSelectPlayerParameters {

			public float Height;
			
			public IRenderableTemplate Icon;
		}
		public struct TeamSelectParameters {
			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public IRenderableTemplate[] Backgrounds;

			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public IRenderableTemplate[] Foregrounds;

			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public TeamSelectPlayerParameters[] Players;

			public TeamSelectArrowParameters Arrows;
		}
		public TeamSelectParameters TeamSelect;

		public struct AvatarSelectParameters {
			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public IRenderableTemplate[] Backgrounds;

			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public IRenderableTemplate[] Foregrounds;

			[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
			public IRenderableTemplate[] PlayerIcons;

			public IRenderableTemplate ArrowsRenderable;

			public IRenderableTemplate ReadySprite;

			/// <summary>
			/// The content serializer uses field names as element names, so content files must
			/// spell this field exactly as declared, and renaming it changes the element they must
			/// use.
			/// </summary>
			public Vector4 CharaterUnavailableColor;

			public IRenderableTemplate SelectPrompt;

			public IRenderableTemplate CharacterLockedIcon;
		}
		public AvatarSelectParameters AvatarSelect;

		public struct PromptParameters {
			
			public IRenderableTemplate Renderable;

			public float BlinkRate;
		}

		/// <summary>
		/// Because both prompts use PromptParameters, each one gets its own renderable and blink
		/// rate.
		/// </summary>
		public PromptParameters PressStartPrompt;

		public PromptParameters InsufficientPlayersPrompt;

	}
}
