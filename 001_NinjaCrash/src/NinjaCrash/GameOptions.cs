using Microsoft.Xna.Framework.Storage;

namespace NinjaCrash.Game
{
    internal static class GameOptions
    {
        private const string StorageContainerName = "Game Options";
        private const string FileName = "gameoptions.bin";

        private static int _musicLevel = 10;
        private static int _effectsLevel = 10;
        private static bool _howToPlayViewed = false;

        public static int MusicLevel
        {
            get { return _musicLevel; }
            set { _musicLevel = value; }
        }

        public static int EffectsLevel
        {
            get { return _effectsLevel; }
            set { _effectsLevel = value; }
        }

        public static bool HowToPlayViewed
        {
            get { return _howToPlayViewed; }
        }
    }
}
