namespace NinjaCrash
{
    using System;

    /// <summary>
    /// Defines collection utility methods.
    /// </summary>
    public static class Arrays
    {
        /// <summary>
        /// Inserts an element in an array.
        /// </summary>
        public static void Insert<T>(T[] array, int count, int index, T item)
        {
            // Requires count < array.Length and 0 <= index <= count. Array.Copy handles the
            // overlap, e.g. count 3, index 1 moves slots 1..2 to 2..3.
            int shiftCount = count - index;
            Array.Copy(array, index, array, index + 1, shiftCount);
            array[index] = item;
        }

        /// <summary>
        /// Removes elements of an array between <paramref name="fromIndex"/> (inclusive) and
        /// <paramref name="toIndex"/> (exclusive).
        /// </summary>
        public static void RemoveRange<T>(T[] array, int count, int fromIndex, int toIndex)
        {
            int shiftCount = count - toIndex;
            Array.Copy(array, toIndex, array, fromIndex, shiftCount);

            // Clears the vacated tail, e.g. count 5, range 1..3: two items shift down, and slots 3
            // and 4 are cleared.
            int clearFromIndex = fromIndex + shiftCount;
            int clearCount = count - clearFromIndex;
            Array.Clear(array, clearFromIndex, clearCount);
        }

        /// <summary>
        /// Removes an element at the specified <paramref name="index"/>.
        /// </summary>
        public static void RemoveAt<T>(T[] array, int count, int index)
        {
            int shiftCount = count - index - 1;
            Array.Copy(array, index + 1, array, index, shiftCount);
            // Requires count >= 1. Clears the stale copy left in the last slot.
            array[count - 1] = default(T);
        }
    }
}
