// Stand-in for XNA Storage's StorageContainer: a folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string _path;

        internal StorageContainer(string path) => _path = Directory.CreateDirectory(path).FullName;

        public bool FileExists(string file) => File.Exists(Path.Combine(_path, file));
        public Stream OpenFile(string file, FileMode fileMode) => File.Open(Path.Combine(_path, file), fileMode);
        public Stream CreateFile(string file) => File.Create(Path.Combine(_path, file));

        /// <summary>
        /// Empty here; XNA commits the container's writes on disposal.
        /// </summary>
        public void Dispose() { }
    }
}
