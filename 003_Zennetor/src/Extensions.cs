/*
 * Math helpers on Vector3, Random, float and Quaternion, plus parsers for comma-separated
 * invariant numbers. Every parser goes through ParseFloats. The out-flag overload splits, parses
 * and records failure, and the throwing overload turns that failure into a FormatException. The
 * vector and quaternion methods only copy the array into components, and SquadTangent builds on
 * the private Log and Exp.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    /// <summary>
    /// Small math helpers and the parsers for the text the *Property.ToString methods write:
    /// components separated by commas, invariant decimals. The TryParse forms report failure, not
    /// success, through their out flag.
    /// </summary>
    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        public static float At(this Vector3 v, int i)
        {
            // Any index other than 0 or 1 gives Z, so At(v, 5) returns v.Z.
            return i == 0 ? v.X : (i == 1 ? v.Y : v.Z);
        }

        public static Vector3 Abs(this Vector3 v)
        {
            return new Vector3(Math.Abs(v.X), Math.Abs(v.Y), Math.Abs(v.Z));
        }

        public static float Between(this Random random, float min, float max)
        {
            return min + (max - min) * (float)random.NextDouble();
        }

        /// <summary>
        /// Perlin's bias: t stays 0 and 1 at the ends and 0.5 maps to b.
        /// </summary>
        public static float Bias(this float t, float b)
        {
            // Raises t to ln b / ln 0.5: b = 0.25 gives exponent 2, so 0.5 maps to 0.25, and b =
            // 0.5 leaves t unchanged.
            return (float)Math.Pow(t, Math.Log(b) / Math.Log(0.5));
        }

        public static float Clamp(this float x, float min, float max)
        {
            return MathHelper.Clamp(x, min, max);
        }

        /// <summary>
        /// -1 for negative values, else 1, so zero counts as positive.
        /// </summary>
        public static float Sign(float x)
        {
            return x < 0 ? -1.0f : 1.0f;
        }

        public static Vector3 Lerp(float t, Vector3 a, Vector3 b)
        {
            return Vector3.Lerp(a, b, t);
        }

        /// <summary>
        /// Control point for squad interpolation at q between its neighbours prev and next.
        /// </summary>
        public static Quaternion SquadTangent(Quaternion q, Quaternion prev, Quaternion next)
        {
            Quaternion inverse = Quaternion.Inverse(q);
            Quaternion sum = Log(inverse * next) + Log(inverse * prev);
            return q * Exp(sum * -0.25f);
        }

        private static Quaternion Log(Quaternion q)
        {
            Vector3 v = new Vector3(q.X, q.Y, q.Z);
            float length = v.Length();
            // A vector part under 1e-6 means almost no rotation, and returning zero avoids
            // dividing by that length.
            if (length < 1e-6f)
            {
                return new Quaternion(0, 0, 0, 0);
            }
            v *= (float)Math.Atan2(length, q.W) / length;
            // W is 0, so the input's length is dropped. For example, (0, 0, sin 0.5, cos 0.5) maps
            // to (0, 0, 0.5, 0).
            return new Quaternion(v, 0);
        }

        private static Quaternion Exp(Quaternion q)
        {
            Vector3 v = new Vector3(q.X, q.Y, q.Z);
            float angle = v.Length();
            if (angle < 1e-6f)
            {
                return Quaternion.Identity;
            }
            // Undoes Log: (0, 0, 0.5, 0) becomes (0, 0, sin 0.5, cos 0.5), always of unit length.
            v *= (float)Math.Sin(angle) / angle;
            return new Quaternion(v, (float)Math.Cos(angle));
        }

        /// <summary>
        /// The rotation axis in X, Y, Z and the angle in radians in W.
        /// </summary>
        public static Vector4 ToAxisAngle(this Quaternion q)
        {
            // q is a copy of the caller's struct, so normalizing it leaves the caller's value
            // unchanged.
            q.Normalize();
            float s = (float)Math.Sqrt(1 - q.W * q.W);
            // Near the identity s is about 0, so X stands in as the axis; the identity gives (1,
            // 0, 0, 0).
            Vector3 axis = s < 1e-6f ? Vector3.UnitX : new Vector3(q.X, q.Y, q.Z) / s;
            // Clamping keeps rounding from pushing W outside the domain of Acos; W = cos 0.5 gives
            // an angle of 1.
            return new Vector4(axis, 2 * (float)Math.Acos(MathHelper.Clamp(q.W, -1, 1)));
        }

        private static float[] ParseFloats(string s, int count, out bool failed)
        {
            string[] parts = s.Split(',');
            float[] values = new float[count];
            // A wrong number of comma parts fails before any parsing, for example "1,2" for three
            // values, and leaves every component 0.
            failed = parts.Length != count;
            for (int i = 0; i < count && !failed; i++)
            {
                // NumberStyles.Float allows spaces around each part, so "1, 2, 3" parses; the loop
                // stops at the first bad part.
                failed = !float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
            }
            return values;
        }

        public static Vector2 TryParseVector2(this string s, out bool failed)
        {
            // The vector comes back even on failure, with 0 in each component that was not parsed:
            // "1,x" gives (1, 0).
            float[] v = ParseFloats(s, 2, out failed);
            return new Vector2(v[0], v[1]);
        }

        public static Vector3 TryParseVector3(this string s, out bool failed)
        {
            float[] v = ParseFloats(s, 3, out failed);
            return new Vector3(v[0], v[1], v[2]);
        }

        public static Vector4 TryParseVector4(this string s, out bool failed)
        {
            float[] v = ParseFloats(s, 4, out failed);
            return new Vector4(v[0], v[1], v[2], v[3]);
        }

        private static float[] ParseFloats(string s, int count)
        {
            bool failed;
            float[] values = ParseFloats(s, count, out failed);
            if (failed)
            {
                throw new FormatException("Expected " + count + " numbers: " + s);
            }
            return values;
        }

        public static Vector2 ParseVector2(this string s)
        {
            float[] v = ParseFloats(s, 2);
            return new Vector2(v[0], v[1]);
        }

        public static Vector3 ParseVector3(this string s)
        {
            float[] v = ParseFloats(s, 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        public static Vector4 ParseVector4(this string s)
        {
            float[] v = ParseFloats(s, 4);
            return new Vector4(v[0], v[1], v[2], v[3]);
        }

        public static Quaternion ParseQuaternion(this string s)
        {
            // Components are read as X, Y, Z, W, so "0,0,0,1" is the identity.
            Vector4 v = s.ParseVector4();
            return new Quaternion(v.X, v.Y, v.Z, v.W);
        }
    }
}
