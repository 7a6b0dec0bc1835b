namespace NinjaCrash.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines utilities for collection objects.
    /// </summary>
    public static class CollectionUtils
    {
        /// <summary>
        /// Adds a range of items to a collection.
        /// </summary>
        public static void AddAll<T>(
            this ICollection<T> collection,
            IList<T> items,
            int startIndex,
            int count)
        {
            // Reads items[startIndex] through items[startIndex + count - 1]. A count of zero or
            // less adds nothing.
            for (int i = 0; i < count; ++i)
            {
                int j = i + startIndex;
                var item = items[j];
                collection.Add(item);
            }
        }

        /// <summary>
        /// Adds a range of items to a collection, from <paramref name="startIndex"/> to the end.
        /// </summary>
        public static void AddAll<T>(
            this ICollection<T> collection,
            IList<T> items,
            int startIndex)
        {
            // When startIndex equals items.Count, count is zero and nothing is added.
            int count = items.Count - startIndex;
            collection.AddAll(items, startIndex, count);
        }

        /// <summary>
        /// Adds the contents of a collection to <paramref name="collection"/>.
        /// </summary>
        public static void AddAll<T>(this ICollection<T> collection, IList<T> items)
        {
            collection.AddAll(items, 0, items.Count);
        }
    }
}
