/*
 * Holds content parameters for the logo screen: a background colour, a sprite, and fade-in, pause
 * and fade-out durations.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class LogoParameters {

		public Vector3 BackgroundColour;

		public SpriteInstanceTemplate Sprite;

		public float FadeInDuration;

		public float PauseDuration;

		public float FadeOutDuration;
	}
}
