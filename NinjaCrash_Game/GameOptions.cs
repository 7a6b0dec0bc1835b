/*
 * Holds the audio levels and the how-to-play flag for the whole process and stores them in a
 * binary file in a storage container. Load and Save each open the container synchronously and do
 * nothing when no device or container is returned. The file holds music level, effects level and
 * the viewed flag in that order, and Clear restores the defaults and saves them.
 */
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace NinjaCrash.Game
{
    internal static class GameOptions
    {
        private const string StorageContainerName = "Game Options";
        private const string FileName = "gameoptions.bin";

        /// <summary>
        /// Both levels default to 10, the same values Clear restores.
        /// </summary>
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

        public static void MarkHowToPlayViewed()
        {
            _howToPlayViewed = true;
        }

        public static void Load()
        {
            using (StorageContainer container = OpenContainer())
            {
                // No container or no file keeps the current values.
                if (container == null || !container.FileExists(FileName))
                    return;
                // Read order must match the write order in Save.
                using (BinaryReader reader = new BinaryReader(container.OpenFile(FileName, FileMode.Open)))
                {
                    _musicLevel = reader.ReadInt32();
                    _effectsLevel = reader.ReadInt32();
                    _howToPlayViewed = reader.ReadBoolean();
                }
            }
        }

        public static void Save()
        {
            using (StorageContainer container = OpenContainer())
            {
                if (container == null)
                    return;
                using (BinaryWriter writer = new BinaryWriter(container.CreateFile(FileName)))
                {
                    writer.Write(_musicLevel);
                    writer.Write(_effectsLevel);
                    writer.Write(_howToPlayViewed);
                }
            }
        }

        public static void Clear()
        {
            _musicLevel = _effectsLevel = 10;
            _howToPlayViewed = false;
            Save();
        }

        private static StorageContainer OpenContainer()
        {
            // The Begin call is passed straight to End, so this blocks until the device selector
            // finishes.
            StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(null, null));
            if (device == null)
                return null;
            return device.EndOpenContainer(device.BeginOpenContainer(StorageContainerName, null, null));
        }
    }
}
