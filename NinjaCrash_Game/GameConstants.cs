/*
 * Game-wide constants: the meter-to-pixel scale, player limits, and the northern world edge that
 * is used when wrapping entities.
 */
namespace NinjaCrash.Game {
    public static class GameConstants {
        /// <summary>
        /// Example: 2.5 m in the world is 160 pixels on the virtual screen.
        /// </summary>
        public const float PixelsPerMeter = 64f;

        public const int MinCompetitivePlayers = 2;

        public const int MaxCampaignPlayers = 2;

        public const int MaxPlayersPerTeam = 2;

        public const int PlayerCount = 4;

        public const int CampaignDifficultyLevelCount = 3;

        public static class WorldBoundaries {
            public const float North = -1f;
        }
    }
}
