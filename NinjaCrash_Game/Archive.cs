/*
 * Stores named assets in a dictionary whose keys compare case-insensitively and treat forward and
 * back slashes as the same character. Entries are added internally after construction, one per
 * name, and are read back through TryGetAsset. Disposing the archive disposes each entry that
 * implements IDisposable and then empties it, so later lookups find nothing.
 */
namespace NinjaCrash
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Defines a collection of assets using a case-insensitive dictionary.
    /// </summary>
    /// <seealso cref="ArchiveContentManager"/>
    public sealed class Archive : IDisposable
    {
        private readonly Dictionary<string, object> _entries;
        private readonly string _archiveAssetName;

        internal Archive(string assetName, int capacity)
        {
            _archiveAssetName = assetName;
            // Capacity only presizes the table; the custom comparer is what makes "Maps/Level1"
            // and "maps\level1" the same key.
            _entries = new Dictionary<string, object>(capacity, EntryComparer);
        }

        internal void AddEntry(string assetName, object asset)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, and duplicates are
            // judged by the comparer, so adding "a/B" after "A\b" fails.
            _entries.Add(assetName, asset);
        }

        /// <summary>
        /// Attempts to retrieve an asset that exists within this archive.
        /// </summary>
        public bool TryGetAsset(string assetName, out object asset)
        {
            bool result = _entries.TryGetValue(assetName, out asset);
            return result;
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            foreach (object entry in _entries.Values)
            {
                IDisposable disposable = entry as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            _entries.Clear();
        }

        #endregion

        private static readonly IEqualityComparer<string> EntryComparer
            = new AssetNameEqualityComparer();

        private sealed class AssetNameEqualityComparer
            : IEqualityComparer<string>
        {
            private static bool IsDirectorySeparatorChar(char c)
            {
                // Backslash is tested explicitly so it counts as a separator even on platforms
                // where both Path separators are '/'.
                bool result = c == Path.DirectorySeparatorChar
                    || c == Path.AltDirectorySeparatorChar || c == '\\';
                return result;
            }

            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            public bool Equals(string x, string y)
            {
                int length = x.Length;
                if (y.Length != length)
                {
                    return false;
                }

                for (int i = 0; i < length; ++i)
                {
                    char xc = x[i];
                    char yc = y[i];

                    // A separator in one string matches any separator in the other, which keeps
                    // Equals consistent with GetHashCode below.
                    if (IsDirectorySeparatorChar(xc) && IsDirectorySeparatorChar(yc))
                    {
                        continue;
                    }

                    // Characters are lowered with the current culture before comparing, so "ABC"
                    // equals "abc".
                    if (char.ToLower(xc) != char.ToLower(yc))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Determines the hash code of the specified asset name.
            /// </summary>
            public int GetHashCode(string assetName)
            {
                int hashCode = 0;

                foreach (char c in assetName)
                {
                    // Multiply-then-add hashing: for "a/" the first step gives 97, and the second
                    // gives 97 * 31 plus the separator's code. Overflow wraps silently in the
                    // default unchecked context.
                    hashCode *= 31;

                    // Make the directory separator characters the same. This matches
                    // Equals(string, string).
                    if (IsDirectorySeparatorChar(c))
                    {
                        hashCode += Path.DirectorySeparatorChar;
                    }
                    else
                    {
                        hashCode += char.ToLower(c);
                    }
                }

                return hashCode;
            }
        }
    }
}
