namespace NinjaCrash
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Content;

    /// <summary>
    /// Defines a content manager that implements a unit-of-work pattern for
    /// resources.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public sealed class ArchiveContentManager : ContentManager
    {
        private readonly Dictionary<string, object> _assets
            = new Dictionary<string, object>(32);

        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        public ArchiveContentManager(
            IServiceProvider serviceProvider,
            string rootDirectory)
            : base(serviceProvider, rootDirectory)
        {
        }

        /// <summary>
        /// Retrieves an asset.
        /// </summary>
        /// <remarks>
        /// If the asset has been previously loaded, that asset is returned;
        /// otherwise a new asset is acquired from the ContentManager base-class
        /// and cached.
        /// </remarks>
        public override T Load<T>(string assetName)
        {
            object asset;
            // This cache uses the default case-sensitive comparer, so names that differ only in
            // case are cached twice even though the archive treats them as one entry.
            if (!_assets.TryGetValue(assetName, out asset))
            {
                // The first '#' splits the name. "gameparameters#parameters\\aiplayer" gives
                // archive "gameparameters" and entry "parameters\\aiplayer".
                int index = assetName.IndexOf('#');
                if (index == -1)
                {
                    asset = base.Load<T>(assetName);
                }
                else
                {
                    string archiveName = assetName.Substring(0, index);
                    string entryName = assetName.Substring(index + 1);

                    var archive = base.Load<Archive>(archiveName);
                    bool entryExists = archive.TryGetAsset(entryName, out asset);
                    if (!entryExists)
                    {
                        throw new ContentLoadException(
                            string.Format(
                                "Archive \"{0}\" contains no such asset \"{1}\".",
                                archiveName,
                                entryName));
                    }
                }

                // Only successful lookups are cached. A missing entry throws and caches nothing.
                _assets.Add(assetName, asset);
            }

            // The type is checked on every call, cached or not, so loading one name as a different
            // type still throws.
            if (!(asset is T))
            {
                throw new ContentLoadException(
                     string.Format(
                        "Asset \"{0}\" is of type {1}, not {2}.",
                        assetName,
                        asset.GetType().FullName,
                        typeof(T).FullName)
                     );
            }

            return (T)asset;
        }

        /// <summary>
        /// Removes all cached asset references.
        /// </summary>
        /// <remarks>
        /// Game state must be reset after calling this method.
        /// </remarks>
        public override void Unload()
        {
            // The cache is cleared first so that no reference outlives the assets base.Unload
            // disposes.
            _assets.Clear();
            base.Unload();
        }
    }
}
