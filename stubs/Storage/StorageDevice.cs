// Stand-in for XNA Storage's StorageDevice (an Xbox hard drive or memory unit): a folder on disk,
// $NINJACRASH_SAVE_DIR if set, else ~/.local/share/NinjaCrash; a device chosen for a player keeps that
// gamer's containers in a folder named after the gamertag. Each asynchronous call finishes at once.
using System;
using System.IO;
using System.Threading.Tasks;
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

        private static string RootPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("NINJACRASH_SAVE_DIR");
                return string.IsNullOrEmpty(root) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "NinjaCrash") : root;
            }
        }

        private static IAsyncResult Complete(object result, AsyncCallback callback)
        {
            IAsyncResult asyncResult = Task.FromResult(result);
            callback?.Invoke(asyncResult);
            return asyncResult;
        }

        // There is one device, so the selector chooses it at once.
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(RootPath), callback);
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string gamertag = Gamer.SignedInGamers[player]?.Gamertag ?? "Player " + ((int)player + 1);
            return Complete(new StorageDevice(Path.Combine(RootPath, gamertag)), callback);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result) => (StorageDevice)((Task<object>)result).Result;

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Complete(new StorageContainer(Path.Combine(_path, displayName)), callback);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result) => (StorageContainer)((Task<object>)result).Result;
    }
}
