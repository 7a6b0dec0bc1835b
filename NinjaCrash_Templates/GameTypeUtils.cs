/*
 * Provides an extension method that reports whether a GameType is played in teams.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;


namespace NinjaCrash {
	public static class GameTypeUtils {
	
		public static bool IsTeamGameType(this GameType gameType) {
			// Any value not listed falls through to false, including enum values added later or
			// values that are not defined in the enum.
			switch(gameType) {

				case GameType.TeamCrashMatch:
				case GameType.LastTeamStanding:
				case GameType.Campaign:
					return true;
			}
			return false;
		}
	}
}
