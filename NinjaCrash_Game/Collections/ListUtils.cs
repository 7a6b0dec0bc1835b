namespace NinjaCrash.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines extension methods that extend the capabilities of
    /// <see cref="List{T}"/>.
    /// </summary>
    public static class ListUtils
    {
        /// <summary>
        /// Removes an item from the end of a <see cref="List&lt;T>"/>.
        /// </summary>
        public static bool RemoveLast<T>(this List<T> list, T item, int index, int count)
        {
            // Searches backward from index over count elements, i.e. positions index - count + 1
            // through index.
            int pos = list.LastIndexOf(item, index, count);
            if (pos == -1)
            {
                return false;
            }

            list.RemoveAt(pos);
            return true;
        }

        /// <summary>
        /// Removes the last instance of an item in the list.
        /// </summary>
        public static bool RemoveLast<T>(this List<T> list, T item, int index)
        {
            // A count of index + 1 extends the search down to position 0, e.g. index 4 searches
            // positions 0..4.
            bool result = RemoveLast(list, item, index, index + 1);
            return result;
        }

        /// <summary>
        /// Removes the last instance of an item in the list.
        /// </summary>
        public static bool RemoveLast<T>(this List<T> list, T item)
        {
            // On an empty list this passes index -1 and count 0.
            bool result = RemoveLast(list, item, list.Count - 1);
            return result;
        }
    }
}
