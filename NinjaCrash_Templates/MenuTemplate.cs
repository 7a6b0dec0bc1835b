/*
 * Describes a menu: background renderables, a start position, a fixed offset between successive
 * items, each item's id and its selected and unselected renderables, and the navigation sounds.
 * Every sound, and each item's confirmation prompt, is optional and stays null when left out of
 * the content.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates
{
	public sealed class MenuTemplate
	{
		public IRenderableTemplate[] Backgrounds;
		public Vector2 MenuItemsStartPosition;
		public Vector2 SuccessiveMenuItemOffset;
		public MenuItemTemplate[] MenuItems;
		public SoundEffectsParameters SoundEffects;

		public struct MenuItemTemplate
		{
			public int Id;
			public IRenderableTemplate Unselected;
			public IRenderableTemplate Selected;

			[ContentSerializer ( Optional = true )]
			public IRenderableTemplate ConfirmationPrompt;

			[ContentSerializer ( Optional = true )]
			public SoundEffectTemplate SelectionSound;
		}

		public struct SoundEffectsParameters
		{
			[ContentSerializer ( Optional = true )]
			public SoundEffectTemplate NavigatePrevious;

			[ContentSerializer ( Optional = true )]
			public SoundEffectTemplate NavigateNext;

			[ContentSerializer ( Optional = true )]
			public SoundEffectTemplate SelectionCancelled;

			[ContentSerializer ( Optional = true )]
			public SoundEffectTemplate MenuItemChosen;
		}
	}
}
