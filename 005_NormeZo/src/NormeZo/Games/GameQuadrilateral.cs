/*
 * Holds the four corners of a possibly rotated box and answers containment and overlap tests
 * against rectangles and other quadrilaterals. Every public test reduces to isInside, which splits
 * the shape into two triangles along the leftTop–rightBottom diagonal and checks each one with
 * Sign.
 */
using System;
using System.Drawing;

namespace NormeZo.Games
{
    public class GameQuadrilateral
    {
        public Point leftTop;
        public Point leftBottom;
        public Point rightTop;
        public Point rightBottom;

        /// <summary>
        /// Points are read by position as leftTop, leftBottom, rightTop, rightBottom; any other
        /// count, including zero, throws before a field is set.
        /// </summary>
        public GameQuadrilateral(params Point[] givenPoints)
        {
            if (givenPoints.Length != 4)
            {
                throw new Exception("Wrong Number of Points given for a game rectangle");
            }
            leftTop = givenPoints[0];
            leftBottom = givenPoints[1];
            rightTop = givenPoints[2];
            rightBottom = givenPoints[3];
        }

        /// <summary>
        /// Returns a new array in the order leftBottom, leftTop, rightBottom, rightTop, which is
        /// not the constructor's order.
        /// </summary>
        public Point[] getPoints()
        {
            return new Point[] { leftBottom, leftTop, rightBottom, rightTop };
        }

        /// <summary>
        /// True as soon as one of the rectangle's four corners, built from Location plus Width and
        /// Height, lies inside this shape.
        /// </summary>
        public bool intersects(Rectangle rect)
        {
            if (isInside(rect.Location))
            {
                return true;
            }
            if (isInside(new Point(rect.Location.X, rect.Location.Y + rect.Height)))
            {
                return true;
            }
            if (isInside(new Point(rect.Location.X + rect.Width, rect.Location.Y)))
            {
                return true;
            }
            if (isInside(new Point(rect.Location.X + rect.Width, rect.Location.Y + rect.Height)))
            {
                return true;
            }
            return false;
        }

        public bool contains(Rectangle rect)
        {
            if (isInside(rect.Location))
            {
                if(isInside(new Point(rect.Location.X, rect.Location.Y + rect.Height)))
                {
                    if (isInside(new Point(rect.Location.X + rect.Width, rect.Location.Y)))
                        if (isInside(new Point(rect.Location.X + rect.Width, rect.Location.Y + rect.Height)))
                        {
                            return true;
                        }
                }
            }
            return false;
        }

        /// <summary>
        /// Only the other shape's corners are tested against this one, so a.intersects(b) and
        /// b.intersects(a) can differ.
        /// </summary>
        public bool intersects(GameQuadrilateral quadrilateral)
        {
            if (isInside(quadrilateral.leftTop))
            {
                return true;
            }
            if (isInside(quadrilateral.leftBottom))
            {
                return true;
            }
            if (isInside(quadrilateral.rightTop))
            {
                return true;
            }
            if (isInside(quadrilateral.rightBottom))
            {
                return true;
            }
            return false;
        }

        private Boolean isInside(Point point)
        {
            Boolean b1, b2, b3, b4, b5;

            b1 = Sign(point, leftTop,rightTop) < 0.0f;
            b2 = Sign(point, rightTop, rightBottom) < 0.0f;
            b3 = Sign(point, leftBottom, rightBottom) < 0.0f;
            b4 = Sign(point, leftTop, leftBottom) < 0.0f;
            b5 = Sign(point, rightBottom, leftTop) < 0.0f;

            // Inside if the point is on the same side of every edge of triangle leftTop, rightTop,
            // rightBottom (b1, b2, b5) or of triangle leftTop, leftBottom, rightBottom (b4, b3,
            // b5); a point exactly on an edge gives 0, which counts as not negative.
            return ((b1 == b2) && (b2 == b5)) || ((b3 == b5) && (b5 == b4));
        }

        private double Sign(Point p1, Point p2, Point p3)
        {
            // Cross product of p1−p3 and p2−p3, whose sign tells which side of the line through p2
            // and p3 p1 lies on. Example: p1 (0,1), p2 (1,0), p3 (0,0) gives 0·0 − 1·1 = −1.
            return (p1.X - p3.X) * (p2.Y - p3.Y) - (p2.X - p3.X) * (p1.Y - p3.Y);
        }
    }
}
