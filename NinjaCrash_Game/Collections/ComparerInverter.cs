/*
 * Wraps another comparer and reverses its ordering, so anything sorted or searched with it runs in
 * descending order of the wrapped comparer.
 */
using System.Collections.Generic;

namespace NinjaCrash.Collections
{
    public sealed class ComparerInverter<T> : IComparer<T>
    {
        private readonly IComparer<T> _comparer;

        public ComparerInverter(IComparer<T> comparer)
        {
            _comparer = comparer;
        }

        public int Compare(T x, T y)
        {
            // Swapping the arguments flips the sign: if the wrapped comparer gives Compare(1, 2) <
            // 0, this gives > 0, without negating int.MinValue.
            int inverse = _comparer.Compare(y, x);
            return inverse;
        }
    }
}
