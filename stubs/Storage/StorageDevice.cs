// Stand-in for XNA Storage's StorageDevice (an Xbox hard drive or memory unit): a folder on disk,
// $NINJACRASH_SAVE_DIR if set, else ~/.local/share/NinjaCrash. A device chosen for a player keeps that
// gamer's containers in a folder named after the gamertag.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string _path;

        private StorageDevice(string path)
        {
            _path = path;
        }

        public bool IsConnected
        {
            get { return true; }
        }

        private static string RootPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("NINJACRASH_SAVE_DIR");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "NinjaCrash");
                return root;
            }
        }

        // There is one device, so the selector chooses it at once.
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageDevice(RootPath), callback, state);
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            string gamertag = gamer != null ? gamer.Gamertag : "Player " + ((int)player + 1);
            return CompletedAsyncResult.Complete(new StorageDevice(Path.Combine(RootPath, gamertag)), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedAsyncResult)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageContainer(Path.Combine(_path, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedAsyncResult)result).Result;
        }
    }
}
