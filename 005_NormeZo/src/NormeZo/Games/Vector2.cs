/*
 * A small 2D vector whose fields are set only by the constructors. Every operation builds a new
 * Vector2, so an instance shared between callers is never changed by another caller's arithmetic.
 */
using System;
using System.Drawing;

namespace NormeZo.Games
{
    /// <summary>
    /// A 2D vector for the games' geometry. Every operation returns a new vector.
    /// </summary>
    class Vector2
    {
        private float _x;
        private float _y;

        public Vector2()
            : this(0, 0)
        {
        }

        public Vector2(float x, float y)
        {
            _x = x;
            _y = y;
        }

        public Vector2(PointF point)
            : this(point.X, point.Y)
        {
        }

        public PointF toPoint()
        {
            return new PointF(_x, _y);
        }

        public Vector2 add(Vector2 other)
        {
            return new Vector2(_x + other._x, _y + other._y);
        }

        public Vector2 substract(Vector2 other)
        {
            return new Vector2(_x - other._x, _y - other._y);
        }

        public Vector2 multiply(float factor)
        {
            return new Vector2(_x * factor, _y * factor);
        }

        public float length()
        {
            return (float)Math.Sqrt(_x * _x + _y * _y);
        }

        public float distance(Vector2 other)
        {
            return substract(other).length();
        }

        public Vector2 normalize()
        {
            // Scales by the inverse of the length, so the result has length 1 and the same
            // direction; for example, (3, 4) has length 5 and becomes (0.6, 0.8).
            return multiply(1 / length());
        }

        /// <summary>
        /// The angle between the two vectors in radians, from 0 to pi.
        /// </summary>
        public float angle(Vector2 other)
        {
            // The cosine is the dot product divided by the product of the two lengths.
            double cos = (_x * other._x + _y * other._y) / (length() * other.length());
            // Rounding can push the cosine just past -1 or 1, where Acos returns NaN; clamping
            // keeps the result between 0 and pi.
            return (float)Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }
    }
}
