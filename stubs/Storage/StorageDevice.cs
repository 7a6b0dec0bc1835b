// Stand-in for XNA Storage's StorageDevice: $NINJACRASH_SAVE_DIR or ~/.local/share/NinjaCrash, a subfolder per gamertag.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private static readonly string RootPath = Environment.GetEnvironmentVariable("NINJACRASH_SAVE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "NinjaCrash");

        private readonly string _path;

        private StorageDevice(string path) => _path = path;

        /// <summary>
        /// Unlike XNA, which shows a selector and completes later, this finishes at once and runs
        /// the callback before returning; the state argument is dropped, so AsyncState is null.
        /// </summary>
        private static IAsyncResult Complete(object result, AsyncCallback callback)
        {
            IAsyncResult asyncResult = Task.FromResult(result);
            callback?.Invoke(asyncResult);
            return asyncResult;
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state) => Complete(new StorageDevice(RootPath), callback);

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string gamertag = Gamer.SignedInGamers[player]?.Gamertag ?? "Player " + ((int)player + 1);
            return Complete(new StorageDevice(Path.Combine(RootPath, gamertag)), callback);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result) => (StorageDevice)((Task<object>)result).Result;

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
            => Complete(new StorageContainer(Path.Combine(_path, displayName)), callback);

        public StorageContainer EndOpenContainer(IAsyncResult result) => (StorageContainer)((Task<object>)result).Result;
    }
}
