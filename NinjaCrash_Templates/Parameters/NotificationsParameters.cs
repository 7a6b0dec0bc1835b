/*
 * Holds content parameters for notification scrolls: open and close animation names, an open
 * sound, duration and player icon offset, plus required player icons and separate scroll sprites
 * for unlocked ninja skills, levels and characters.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {
	public sealed class NotificationsParameters {

		public struct ScrollParameters {
			/// <summary>
			/// Both animation names are required, since the serializer rejects a null string, but
			/// the open sound effect carries no such rule.
			/// </summary>
			[ContentSerializer(AllowNull = false)]
			public string OpenAnimationName;
			public SoundEffectTemplate OpenSoundEffect;
			[ContentSerializer(AllowNull = false)]
			public string CloseAnimationName;
			public float OpenDuration;
			public Vector2 PlayerIconOffset;
		}
		public ScrollParameters Scroll;

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[ContentSerializer(AllowNull = false)]
		public IRenderableTemplate[] PlayerIcons;

		[ContentSerializer(AllowNull = false)]
		public SpriteInstanceTemplate NinjaSkillUnlockedScrollSprite;

		[ContentSerializer(AllowNull = false)]
		public SpriteInstanceTemplate LevelUnlockedScrollSprite;

		[ContentSerializer(AllowNull = false)]
		public SpriteInstanceTemplate CharacterUnlockedScrollSprite;
	}
}
