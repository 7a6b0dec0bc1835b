using System;
using System.Collections.Generic;

namespace NinjaCrash
{
    /// <summary>
    /// Provides static functions for working with sorted arrays.
    /// </summary>
    public static class SortedArrays
    {
        #region Utilities
        /// <summary>
        /// Accepts any range [fromIndex, toIndex) inside the array, including an empty one where
        /// both indexes are equal.
        /// </summary>
        private static void CheckBoundArguments<T>(T[] array, int fromIndex,
            int toIndex, T value, IComparer<T> comparer)
        {
            if (array == null) throw new ArgumentNullException("array");
            if (comparer == null) throw new ArgumentNullException("comparer");
            // For a T[] the lower bound is 0, so this rejects negative start indexes.
            if (fromIndex < array.GetLowerBound(0)) throw new ArgumentOutOfRangeException("fromIndex", "Parameter may not be negative.");
            // GetUpperBound(0) + 1 is the length, so toIndex may equal the length as an exclusive
            // end.
            if (toIndex > array.GetUpperBound(0) + 1) throw new ArgumentOutOfRangeException("toIndex", "Parameter may not be greater than the array's length.");
            if (toIndex < fromIndex) throw new ArgumentException("Parameter 'toIndex' may not be less than parameter 'fromIndex'.");
        }
        #endregion Utilities

        #region Lower Bound
        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than or
        /// equal to a given value, using a specified comparer for element comparison.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="fromIndex">Index to start the search at.</param>
        /// <param name="toIndex">Index to end the search at (exclusively).</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the specified comparer.</param>
        /// <param name="comparer">Comparer that specifies the order of array elements.</param>
        /// <returns>The index of the first element greater than or equal to the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array or comparer is ``null``.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The specified index range is not a subrange of the array's index range.</exception>
        /// <exception cref="System.ArgumentException">The specified indexes do not represent a valid range of the array.</exception>
        public static int LowerBound<T>(T[] array, int fromIndex, int toIndex, T value, IComparer<T> comparer)
        {
            CheckBoundArguments<T>(array, fromIndex, toIndex, value, comparer);

            while (toIndex > fromIndex)
            {
                // Written as an offset from fromIndex so that fromIndex + toIndex cannot overflow.
                // The index always lies in [fromIndex, toIndex).
                int index = fromIndex + (toIndex - fromIndex) / 2;
                // The element is passed first and value second, so a custom comparer must accept
                // value in the second position.
                int comparision = comparer.Compare(array[index], value);

                // Invariant: elements before fromIndex compare below value, and elements at or
                // after toIndex compare at or above it. Each step shrinks the range by at least
                // one, so the loop ends. Example: {1, 3, 3, 5} with value 3 returns 1.
                if (comparision < 0) fromIndex = index + 1;
                else toIndex = index;
            }
            // Both indexes are equal here. If no element in the range qualifies, this is the
            // original toIndex, which for a whole-array search equals the length and is not a
            // valid index. An unsorted range still gives an index in [fromIndex, toIndex], but
            // without the bound property.
            return toIndex;
        }

        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than or
        /// equal to a given value, using a default comparer for element comparison.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="fromIndex">Index to start the search at.</param>
        /// <param name="toIndex">Index to end the search at (exclusively).</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the default comparer.</param>
        /// <returns>The index of the first element greater than or equal to the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array is ``null``.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The specified index range is not a subrange of the array's index range.</exception>
        /// <exception cref="System.ArgumentException">The specified indexes do not represent a valid range of the array.</exception>
        /// <exception cref="System.InvalidOperationException">The default comparer cannot find an implementation of the ``System.IComparable{T}`` generic interface or the ``System.IComparable`` interface for type ``T``.</exception>
        public static int LowerBound<T>(T[] array, int fromIndex, int toIndex, T value)
        {
            // Whether T is comparable only shows when Compare runs, so an empty range returns
            // without any comparison.
            IComparer<T> comparer = Comparer<T>.Default;
            int lowerBound = LowerBound<T>(array, fromIndex, toIndex, value, comparer);
            return lowerBound;
        }

        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than or
        /// equal to a given value, using a specified comparer for element comparison.
        /// 
        /// The search for the value considers the entire array.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the specified comparer.</param>
        /// <param name="comparer">Comparer that specifies the order of array elements.</param>
        /// <returns>The index of the first element greater than or equal to the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array or comparer is ``null``.</exception>
        public static int LowerBound<T>(T[] array, T value, IComparer<T> comparer)
        {
            // Checked here because array.Length is read before the ranged overload gets to check
            // it.
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            int fromIndex = array.GetLowerBound(0);
            // One past the last index, so the whole array is searched. An empty array returns 0.
            int toIndex = fromIndex + array.Length;
            int lowerBound = LowerBound<T>(array, fromIndex, toIndex, value, comparer);
            return lowerBound;
        }

        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than or
        /// equal to a given value, using a default comparer for element comparison.
        /// 
        /// The search for the value considers the entire array.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the default comparer.</param>
        /// <returns>The index of the first element greater than or equal to the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array is ``null``.</exception>
        /// <exception cref="System.InvalidOperationException">The default comparer cannot find an implementation of the ``System.IComparable{T}`` generic interface or the ``System.IComparable`` interface for type ``T``.</exception>
        public static int LowerBound<T>(T[] array, T value)
        {
            IComparer<T> comparer = Comparer<T>.Default;
            int lowerBound = LowerBound<T>(array, value, comparer);
            return lowerBound;
        }
        #endregion Lower Bound

        #region Upper Bound
        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than a
        /// given value, using a specified comparer for element comparison.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="fromIndex">Index to start the search at.</param>
        /// <param name="toIndex">Index to end the search at (exclusively).</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the specified comparer.</param>
        /// <param name="comparer">Comparer that specifies the order of array elements.</param>
        /// <returns>The index of the first element greater than the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array or comparer is ``null``.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The specified index range is not a subrange of the array's index range.</exception>
        /// <exception cref="System.ArgumentException">The specified indexes do not represent a valid range of the array.</exception>
        public static int UpperBound<T>(T[] array, int fromIndex, int toIndex, T value, IComparer<T> comparer)
        {
            CheckBoundArguments<T>(array, fromIndex, toIndex, value, comparer);

            while (toIndex > fromIndex)
            {
                int index = fromIndex + (toIndex - fromIndex) / 2;
                int comparision = comparer.Compare(array[index], value);

                // Treating equal elements like smaller ones moves the search past the run of
                // equals. Example: {1, 3, 3, 5} with value 3 returns 3, so UpperBound minus
                // LowerBound counts the equal elements, here 2. For value 4 both searches return
                // 3, and for value 6 both return 4.
                if (comparision <= 0) fromIndex = index + 1;
                else toIndex = index;
            }
            // As with LowerBound, this is the original toIndex when no element in the range is
            // greater.
            return toIndex;
        }

        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than a
        /// given value, using a default comparer for element comparison.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="fromIndex">Index to start the search at.</param>
        /// <param name="toIndex">Index to end the search at (exclusively).</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the default comparer.</param>
        /// <returns>The index of the first element greater than the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array is ``null``.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The specified index range is not a subrange of the array's index range.</exception>
        /// <exception cref="System.ArgumentException">The specified indexes do not represent a valid range of the array.</exception>
        /// <exception cref="System.InvalidOperationException">The default comparer cannot find an implementation of the ``System.IComparable{T}`` generic interface or the ``System.IComparable`` interface for type ``T``.</exception>
        public static int UpperBound<T>(T[] array, int fromIndex, int toIndex, T value)
        {
            IComparer<T> comparer = Comparer<T>.Default;
            int upperBound = UpperBound<T>(array, fromIndex, toIndex, value, comparer);
            return upperBound;
        }

        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than a
        /// given value, using a specified comparer for element comparison.
        /// 
        /// The search for the value considers the entire array.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the specified comparer.</param>
        /// <param name="comparer">Comparer that specifies the order of array elements.</param>
        /// <returns>The index of the first element greater than the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array or comparer is ``null``.</exception>
        public static int UpperBound<T>(T[] array, T value, IComparer<T> comparer)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // Same whole-array range as in LowerBound. The comparer is checked further down, after
            // this null check.
            int fromIndex = array.GetLowerBound(0);
            int toIndex = fromIndex + array.Length;
            int upperBound = UpperBound<T>(array, fromIndex, toIndex, value, comparer);
            return upperBound;
        }

        /// <summary>
        /// Finds the index of the first element of a sorted array that is greater than a
        /// given value, using a default comparer for element comparison.
        /// 
        /// The search for the value considers the entire array.
        /// </summary>
        /// <typeparam name="T">Type of the array elements.</typeparam>
        /// <param name="array">Array that has already been sorted.</param>
        /// <param name="value">Value to compare the elements against. Corresponds with the second parameter of the default comparer.</param>
        /// <returns>The index of the first element greater than the value.</returns>
        /// <exception cref="System.ArgumentNullException">The specified array is ``null``.</exception>
        /// <exception cref="System.InvalidOperationException">The default comparer cannot find an implementation of the ``System.IComparable{T}`` generic interface or the ``System.IComparable`` interface for type ``T``.</exception>
        public static int UpperBound<T>(T[] array, T value)
        {
            IComparer<T> comparer = Comparer<T>.Default;
            int upperBound = UpperBound<T>(array, value, comparer);
            return upperBound;
        }
        #endregion Upper Bound
    }
}
