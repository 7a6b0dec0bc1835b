namespace NinjaCrash
{
	/// <summary>
	/// Defines the types of games played in NinjaCrash.
	/// </summary>
	public enum GameType
	{
		CrashMatch,
		TeamCrashMatch,
		LastNinjaStanding,
		LastTeamStanding,
		Campaign
	}

	/// <summary>
	/// Defines the depth layers to be used for rendering in the game. Larger values draw further away and smaller ones draw closer to the user.
	/// </summary>
	public enum SceneDepth
	{
		Background = 5,
		Platforms = 15,
		/// <summary>
		/// Ghosts, tethers and lanterns (16 to 18) draw over Platforms (15) and behind Ninjas (25).
		/// </summary>
		NinjaGhosts = 16,
		LanternTethers = 17,
		Lanterns = 18,
		Ninjas = 25,
		Effects = 35,
		Foreground = 45,
		HUD = 55
	}

	/// <summary>
	/// The teams that exist in the game.
	/// </summary>
	public enum Team
	{
		Ninja,
		Undead,
		/// <summary>
		/// Keep Count last so it equals the number of teams.
		/// </summary>
		Count
	}
}
