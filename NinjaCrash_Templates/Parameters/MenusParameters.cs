/*
 * Holds content parameters for the menu system: shared backgrounds and player icons with an icon
 * position, the main and multiplayer game type menus, one setup screen per game mode, the options
 * screen, the quit confirmation renderables, and a new tag for how to play. Most screens reuse
 * ScreenTemplate, so adding a mode means adding another ScreenTemplate field here.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class MenusParameters {

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public IRenderableTemplate[] Backgrounds;

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public IRenderableTemplate[] PlayerIcons;

		public Vector2 PlayerIconPosition;

		/// <summary>
		/// The two menus use MenuTemplate, while the setup and options screens use ScreenTemplate.
		/// </summary>
		public MenuTemplate MainMenu;

		public ScreenTemplate CampaignSetupScreen;

		public MenuTemplate MultiplayerGameTypeMenu;

		public ScreenTemplate CrashMatchSetupScreen;

		public ScreenTemplate TeamCrashMatchSetupScreen;

		public ScreenTemplate LastNinjaStandingSetupScreen;

		public ScreenTemplate LastTeamStandingSetupScreen;

		public ScreenTemplate OptionsScreen;

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public IRenderableTemplate[] QuitConfirmationRenderables;

		public IRenderableTemplate HowToPlayNewTag;
	}
}
