namespace NinjaCrash
{
    /// <summary>
    /// Provides static methods for various common mathematics operations.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// Wraps a value into a given interval of numbers. Returns the given
        /// value if it is inside of the interval, or the explicitly wrapped value
        /// if it lies outside of the interval.
        /// </summary>
        /// <param name="value">Value to wrap.</param>
        /// <param name="minValueInc">Inclusive lower bound of the interval.</param>
        /// <param name="maxValueExc">Exclusive upper bound of the interval.</param>
        /// <returns>The wrapped value.</returns>
        /// <see cref="http://stackoverflow.com/questions/707370/clean-efficient-algorithm-for-wrapping-integers-in-c"/>
        /// <see cref="http://fedc.wiwiss.fu-berlin.de/src/org.bzdev.math.stuff/org/bzdev/math/stuff.java"/>
        public static int Wrap(int value, int minValueInc, int maxValueExc)
        {
            // The width m must not be zero, because integer modulo by zero throws
            // DivideByZeroException. The difference of the bounds and the later x + m must fit in
            // an int, so m can be at most int.MaxValue / 2.
            int m = maxValueExc - minValueInc;
            int x = value - minValueInc;

            // x mod m (result is in a safe interval that might lie below 0)
            x %= m;
            // shift the safe interval above 0
            x += m;
            // x mod m (result is now properly wrapped inside the safe non-negative interval)
            x %= m;
            // back to [minValueInc, maxValueExc)
            x += minValueInc;
            // Example: Wrap(-1, 0, 10) gives -1 % 10 = -1, then + 10 = 9, then % 10 = 9. Wrap(12,
            // 0, 10) gives 2, and Wrap(10, 0, 10) gives 0.
            return x;
        }

        /// <summary>
        /// Wraps a value into a given interval of numbers. Returns the given
        /// value if it is inside of the interval, or the explicitly wrapped value
        /// if it lies outside of the interval.
        /// </summary>
        /// <param name="value">Value to wrap.</param>
        /// <param name="minValueInc">Inclusive lower bound of the interval.</param>
        /// <param name="maxValueInc">Inclusive upper bound of the interval.</param>
        /// <returns>The wrapped value.</returns>
        /// <see cref="http://stackoverflow.com/questions/707370/clean-efficient-algorithm-for-wrapping-integers-in-c"/>
        /// <see cref="http://fedc.wiwiss.fu-berlin.de/src/org.bzdev.math.stuff/org/bzdev/math/stuff.java"/>
        public static float Wrap(float value, float minValueInc, float maxValueInc)
        {
            // A zero width yields NaN instead of throwing, because float modulo by zero is NaN.
            float m = maxValueInc - minValueInc;
            float x = value - minValueInc;

            // x mod m (result is in a safe interval that might lie below 0)
            x %= m;
            // shift the safe interval above 0
            x += m;
            // x mod m (result is now properly wrapped inside the safe non-negative interval)
            x %= m;
            // back to [minValueInc, maxValueInc)
            x += minValueInc;
            // Example: Wrap(370f, 0f, 360f) gives 10 and Wrap(-90f, 0f, 360f) gives 270. A value
            // equal to maxValueInc maps to minValueInc.
            return x;
        }

        /// <summary>
        /// Multiplies the value by itself. The name comes from the fact that x*x is mathematical notation for x being raised to the second power.
        /// </summary>
        /// <param name="value">Value to be multiplied by itself.</param>
        /// <returns>The square of the value.</returns>
        public static float Squared(this float value)
        {
            float square = value * value;
            return square;
        }
    }
}
