using System;
namespace NinjaCrash
{
    /// <summary>
    /// Contains some extension methods for ``System.Random``.
    /// </summary>
    public static class RandomUtils
    {
        /// <summary>
        /// Returns a uniformly distributed random floating point number that is between ``minValue``
        /// (inclusive) and ``maxValue`` (exclusive).
        /// </summary>
        /// <param name="random">The ``Random`` instance this function extends.</param>
        /// <param name="minValue">The inclusive lower bound of the random number returned.</param>
        /// <param name="maxValue">The exclusive upper bound of the random number returned.</param>
        /// <returns>A uniformly distributed random floating point number.</returns>
        public static float NextFloat(this Random random, float minValue, float maxValue)
        {
            float range = maxValue - minValue;
            // NextDouble is in [0, 1), so the result spans from minValue up to maxValue before
            // float rounding. With 2 and 5, a draw of 0.5 gives 3.5. If maxValue is below
            // minValue, the span runs the other way.
            float value = (float)(random.NextDouble() * range + minValue);
            return value;
        }

        /// <summary>
        /// Returns a uniformly distributed non-negative random floating point number that is less than ``maxValue``.
        /// </summary>
        /// <param name="random">The ``Random`` instance this function extends.</param>
        /// <param name="maxValue">The exclusive upper bound of the random number returned.</param>
        /// <returns>A uniformly distributed non-negative random floating point number.</returns>
        public static float NextFloat(this Random random, float maxValue)
        {
            float value = (float)(random.NextDouble() * maxValue);
            return value;
        }

        /// <summary>
        /// Returns a random floating point number within the interval (-1,+1), following a
        /// triangular distribution centered on zero.
        /// </summary>
        /// <param name="random">The ``Random`` instance this function extends.</param>
        /// <returns>A random floating point number.</returns>
        public static float NextBinomial(this Random random)
        {
            // The difference of two independent values in [0, 1) lies in (-1, 1). It is most
            // likely near 0, and its likelihood falls linearly toward both ends.
            float value = (float)(random.NextDouble() - random.NextDouble());
            return value;
        }
    }
}
