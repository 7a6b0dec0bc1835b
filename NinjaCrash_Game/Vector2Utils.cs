namespace NinjaCrash
{
    using System;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Defines extension methods that extend the capabilities of
    /// <see cref="Microsoft.Xna.Framework.Vector2"/>.
    /// </summary>
    public static class Vector2Utils
    {
        /// <summary>
        /// Computes the orthogonal projection of <paramref name="p"/> onto <paramref name="q"/>.
        /// </summary>
        public static void Projection(
            ref Vector2 p,
            ref Vector2 q,
            out Vector2 projectionOfPontoQ)
        {
            // A zero-length q gives 0/0, so every component is NaN. E.g. p (2, 3) onto q (1, 0):
            // dot 2, squared length 1, result (2, 0).
            projectionOfPontoQ
                = q * (Vector2.Dot(p, q) / q.LengthSquared());
        }

        /// <summary>
        /// Computes the orthogonal projection of <paramref name="p"/> onto <paramref name="q"/>.
        /// </summary>
        public static Vector2 Projection(this Vector2 p, Vector2 q)
        {
            Vector2 result;
            Projection(ref p, ref q, out result);
            return result;
        }

        /// <summary>
        /// Creates a unit vector from the specified <paramref name="angle"/> in radians.
        /// </summary>
        public static void ToUnitVector(
            float angle,
            out Vector2 result)
        {
            // E.g. angle 0 gives (1, 0), and π/2 gives about (0, 1). Math.Cos and Math.Sin work in
            // double, then narrow to float.
            result = new Vector2
            {
                X = (float)Math.Cos(angle),
                Y = (float)Math.Sin(angle)
            };
        }

        /// <summary>
        /// Creates a unit vector from the specified <paramref name="angle"/> in radians.
        /// </summary>
        public static Vector2 ToUnitVector(this float angle)
        {
            Vector2 result;
            ToUnitVector(angle, out result);
            return result;
        }

        /// <summary>
        /// Rotates a vector by a radian amount.
        /// </summary>
        public static void Rotate(
            ref Vector2 value,
            float angle,
            out Vector2 result)
        {
            // A rotation about the Z axis turns within the XY plane, e.g. (1, 0) rotated by π/2
            // gives about (0, 1).
            Quaternion quat =
                Quaternion.CreateFromAxisAngle(Vector3.UnitZ, angle);
            Vector2.Transform(ref value, ref quat, out result);
        }

        /// <summary>
        /// Rotates a vector by a radian amount.
        /// </summary>
        public static Vector2 Rotate(this Vector2 value, float angle)
        {
            Vector2 result;
            Rotate(ref value, angle, out result);
            return result;
        }

        /// <summary>
        /// Calculates the radian angle of the specified <paramref name="value"/>.
        /// </summary>
        public static float GetAngle(ref Vector2 value)
        {
            // Atan2 takes Y first and returns values between -π and π. Within that range it
            // inverts ToUnitVector.
            float result = (float)Math.Atan2(value.Y, value.X);
            return result;
        }

        /// <summary>
        /// Calculates the radian angle of the specified <paramref name="value"/>.
        /// </summary>
        public static float GetAngle(this Vector2 value)
        {
            float result = GetAngle(ref value);
            return result;
        }

        /// <summary>
        /// Computes the dot product between vectors <paramref name="p"/> and <paramref name="q"/>.
        /// </summary>
        public static float DotProduct(this Vector2 p, Vector2 q)
        {
            float result;
            Vector2.Dot(ref p, ref q, out result);
            return result;
        }

        /// <summary>
        /// Performs a linear interpolation between two vectors.
        /// </summary>
        public static void Lerp(
            ref Vector2 value1,
            ref Vector2 value2,
            float amount,
            out Vector2 result)
        {
            // Componentwise: amount 0 gives value1, 1 gives value2, and 0.5 the midpoint.
            result = new Vector2
            {
                X = MathHelper.Lerp(value1.X, value2.X, amount),
                Y = MathHelper.Lerp(value1.Y, value2.Y, amount)
            };
        }

        /// <summary>
        /// Performs a linear interpolation between two vectors.
        /// </summary>
        public static Vector2 Lerp(
            Vector2 value1,
            Vector2 value2,
            float amount)
        {
            Vector2 result;
            Lerp(ref value1, ref value2, amount, out result);
            return result;
        }

        /// <summary>
        /// Performs a linear interpolation between two vectors.
        /// </summary>
        public static Vector2 Lerp(
            ref Vector2 value1,
            ref Vector2 value2,
            float amount)
        {
            // Takes the inputs by ref to avoid copying them, yet still returns the result by
            // value.
            Vector2 result;
            Lerp(ref value1, ref value2, amount, out result);
            return result;
        }
    }
}
