using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace NormeZo
{
    /// <summary>
    /// Class holding a 2D vector (used for the optimus triangulation)
    /// </summary>
    public class PH_Vector2
    {
        /// <summary>
        /// Length of the vector
        /// </summary>
        private double _length = 0;

        /// <summary>
        /// X component of the vector
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Y component of the vector
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// The coordinates X and Y as a float array
        /// </summary>
        public float[] Coords
        {
            get { return new float[2] { X, Y }; }
            protected set
            {
                // Length is checked before any component is written, so a bad array leaves the
                // vector unchanged.
                if (value.Length != 2)
                    throw new ArgumentException( " Exactly 2 coords here, please ");
                X = value[0];
                Y = value[1];
                calcLength();

            }
        }

        /// <summary>
        /// Length of the vector
        /// </summary>
        public double Length { get { return _length; } }

        /// <summary>
        /// Calculates the length
        /// </summary>
        private void calcLength()
        {
            _length = Math.Sqrt( X * X + Y * Y );
        }

        /// <summary>
        /// Constructor
        /// <param name="x">X component of the vector</param>
        /// <param name="y">Y component of the vector</param>
        /// </summary>
        public PH_Vector2( float x, float y )
        {
            X = x;
            Y = y;
            calcLength();
        }

        /// <summary>
        /// Overloaded operator * (ScalarProduct of two 2D vectors)
        /// </summary>
        /// <param name="left">One vector</param>
        /// <param name="right">Another vector</param>
        /// <returns>ScalarProduct of the vectors</returns>
        public static float operator *( PH_Vector2 left, PH_Vector2 right )
        {
            return ( left.X * right.X + left.Y * right.Y );
        }

        /// <summary>
        /// Overloaded operator * (scalar stretching of a 2D vector)
        /// </summary>
        /// <param name="v">The vector</param>
        /// <param name="s">The stretching factor</param>
        /// <returns>Stretched vector</returns>
        public static PH_Vector2 operator *( PH_Vector2 v, float s )
        {
            return ( new PH_Vector2( v.X * s, v.Y * s ) );
        }

        /// <summary>
        /// Overloaded operator +
        /// </summary>
        /// <param name="left">Vector one</param>
        /// <param name="right">Vector two</param>
        /// <returns>Sum vector</returns>
        public static PH_Vector2 operator +( PH_Vector2 left, PH_Vector2 right )
        {
            return ( new PH_Vector2( left.X + right.X, left.Y + right.Y ) );
        }

        /// <summary>
        /// Overloaded operator -
        /// </summary>
        /// <param name="left">Vector one</param>
        /// <param name="right">Vector two</param>
        /// <returns>Difference vector</returns>
        public static PH_Vector2 operator -( PH_Vector2 left, PH_Vector2 right )
        {
            return ( new PH_Vector2( left.X - right.X, left.Y - right.Y ) );
        }

        /// <summary>
        /// Normalizes the vector
        /// </summary>
        public void Normalize()
        {
            // Divides by the stored length. A zero vector gives NaN components.
            X = X / (float) _length;
            Y = Y / (float) _length;
            calcLength();
        }
    }

    /// <summary>
    /// A triangle consisting of three PointF's
    /// </summary>
    public class Triangle
    {
        /// <summary>
        /// First corner of the triangle
        /// </summary>
        private PointF _a;

        /// <summary>
        /// Second corner of the triangle
        /// </summary>
        private PointF _b;

        /// <summary>
        /// Third corner of the triangle
        /// </summary>
        private PointF _c;

        /// <summary>
        /// The area of the triangle
        /// </summary>
        private double _area;

        /// <summary>
        /// The CircumCenter of the triangle
        /// </summary>
        private PointF _circumCenter;

        /// <summary>
        /// The points of the triangle
        /// </summary>
        public PointF[] Points
        {
            get { return new PointF[3] { _a, _b, _c }; }
            protected set
            {
                // All three corners are replaced together and the derived properties are
                // recomputed. Writing a single corner would leave Area and CircumCenter stale.
                if (value.Length != 3)
                    throw new ArgumentException( "A triangle has 3 corners. You should know that." );
                _a = value[0];
                _b = value[1];
                _c = value[2];
                calcProps();
            }
        }

        /// <summary>
        /// The area of the triangle
        /// </summary>
        public double Area { get { return _area; } }

        /// <summary>
        /// The CircumCenter of this triangle
        /// </summary>
        public PointF CircumCenter { get { return _circumCenter; } }

        /// <summary>
        /// Constructor
        /// <param name="a">Point one that is a corner of the triangle</param>
        /// <param name="b">Point two that is a corner of the triangle</param>
        /// <param name="c">Point three that is a corner of the triangle</param>
        /// </summary>
        public Triangle( PointF a, PointF b, PointF c )
        {
            _a = a;
            _b = b;
            _c = c;
            calcProps();
        }

        /// <summary>
        /// Calculates the properties of the triangle -> Area
        /// </summary>
        private void calcProps()
        {
            // Calculate area
            _area = Math.Abs( 0.5 * ( _a.X * ( _b.Y - _c.Y ) + _b.X * ( _c.Y - _a.Y ) + _c.X * ( _a.Y - _b.Y ) ) );

            // Calculate circumcenter
            _circumCenter = new PointF();
            double a = _c.X * _c.X + _c.Y * _c.Y - _a.X * _a.X - _a.Y * _a.Y;
            double b = _b.X * _b.X + _b.Y * _b.Y - _a.X * _a.X - _a.Y * _a.Y;
            double c = ( _c.Y - _a.Y ) * ( _b.X - _a.X ) - ( _b.Y - _a.Y ) * ( _c.X - _a.X );
            // Circumcentre from the perpendicular bisectors relative to _a. c is twice the signed
            // area, so collinear or repeated corners give division by zero and an infinite or NaN
            // centre.
            _circumCenter.X = (float) ( -0.5 * ( ( a * ( _b.Y - _a.Y ) - b * ( _c.Y - _a.Y ) ) / c ) );
            _circumCenter.Y = (float) ( 0.5 * ( ( a * ( _b.X - _a.X ) - b * ( _c.X - _a.X ) ) / c ) );
        }

        /// <summary>
        /// Check if point is in triangle
        /// </summary>
        /// <param name="point">Point to check</param>
        /// <returns>True if point inside triangle</returns>
        public bool contains( PointF point )
        {
            //Compute vectors
            PH_Vector2 v0 = new PH_Vector2( _c.X - _a.X, _c.Y - _a.Y );
            PH_Vector2 v1 = new PH_Vector2( _b.X - _a.X, _b.Y - _a.Y );
            PH_Vector2 v2 = new PH_Vector2( point.X - _a.X, point.Y - _a.Y );

            //Compute dot products
            float dot00 = v0 * v0;
            float dot01 = v0 * v1;
            float dot02 = v0 * v2;
            float dot11 = v1 * v1;
            float dot12 = v1 * v2;

            //Compute barycentric coordinates
            float invDenom = 1f / ( dot00 * dot11 - dot01 * dot01 );
            float u = ( dot11 * dot02 - dot01 * dot12 ) * invDenom;
            float v = ( dot00 * dot12 - dot01 * dot02 ) * invDenom;

            // Check if point is in triangle
            return ( u > 0 ) && ( v > 0 ) && ( u + v < 1f );
        }

    }
    
    /// <summary>
    /// Class that knows how to calculate the area of a polygon
    /// </summary>
    class AreaCalculator
    {
        /// <summary>
        /// Maximal angle between points in degree to be regarded as one point
        /// </summary>
        const float SkipAngle = 5; // 5 degree

        /// <summary>
        /// The points to calculate the area of
        /// </summary>
        public PointF[] Points
        {
            get;
            private set;
        }
        public Worker Worker
        {
            get;
            private set;
        }

        public List<Triangle> Triangles
        {
            get;
            private set;
        }

        /// <summary>
        /// The calculated area
        /// </summary>
        public double Area
        {
            get; 
            private set;
        }

        public bool IsFinished
        {
            get;
            private set;
        }

        public AreaCalculator( PointF[] points )
        {
            IsFinished = false;
            Area = -1;
            Triangles = new List<Triangle>();
            Points = points;
            Worker = new Worker( DoWork );
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread, and Worker may already have been finalized
        /// at that point.
        /// </summary>
        ~AreaCalculator()
        {
            Worker.Dispose();
            Dispose();
        }

        private void DoWork()
        {
            // Area reads -1 until a pass completes; a cancelled pass leaves it at -1. The empty
            // case writes 0 instead.
            Area = -1;
            Triangles = new List<Triangle>();
            Worker.WorkStep = 0;
            // Progress budget: Points.Length for the mean, Points.Length for translation,
            // Points.Length for the sort, up to Points.Length for merging and triangles, plus the
            // 5 added at the end.
            Worker.TotalWork = Points.Length * 5 + 5; // 5 function calls per loop..
            calcArea();
        }

        /// <summary>
        /// Calculate the polygon's area asynchronously
        /// </summary>
        public void calcAreaAsync()
        {
            StartWorkerThread();
        }

        protected virtual void StartWorkerThread()
        {
            if ( Worker == null )
            {
                return;
            }
            // Both flags are cleared before the restart, so a caller polling IsFinished does not
            // see the previous result as current.
            Worker.IsFinished = false;
            IsFinished = false;
            // Busy-waits in 50 ms steps until the running pass has cancelled, so two passes never
            // write Area and Triangles at once. It blocks the calling thread for that whole time.
            while( Worker.IsBusy )
            {
                System.Diagnostics.Trace.WriteLine(System.DateTime.Now + ": Worker is busy. Trying to cancel workthread...");
                Worker.Cancel();
                System.Threading.Thread.Sleep( 50 );
            }
            Worker.Start();
        }

        /// <summary>
        /// Method to perform the calculation of the area of the figure
        /// </summary>
        private void calcArea()
        {
            List<Triangle> triangles = new List<Triangle>();
            double area = 0.0;

            // In case of points.Length == 0, we can't calculate the area.
            if (Points.Length == 0)
            {
                Triangles = triangles;
                Area = area;
                Worker.IsFinished = true;
                IsFinished = true;
                // Jumps progress straight to the total, so the empty case still reports
                // completion.
                Worker.IncreaseWorkStep( Worker.TotalWork );
                return;
            }

            // calculate mean of X and Y (the point inside the polygon to which triangles are built to calculate the the sum of triangles' area)
            float sumX = 0, sumY = 0;
            foreach ( PointF point in Points )
            {
                sumX += point.X;
                sumY += point.Y;
                Worker.IncreaseWorkStep( 1 ); // Increase work done to get progress rate
                if ( Worker.CancelPending )
                {
                    return;
                }
            }

            // The centroid serves as the common apex of every triangle. The fan only covers the
            // shape correctly when every point can be seen from it, as in a star-shaped trace.
            PointF mean = new PointF( sumX / Points.Length, sumY / Points.Length );

            // Now let's optimize the problem by checking the points order (making sure the points a polygon
            // is made up of are not points forming a line that continues from the last point and folds back to it and so on
            // Points that form such lines are neighbored points which shouldn't be skipped)
            // These now sorted points then are stored in a new array to operate upon.

            // Fill array to operate upon with points. All directions is checked based on the point that is closest to 0, 0
            // So lets translate the whole area.

            List<PointF> pointVect = new List<PointF>( Points.Length ); // Get list to operate upon

            pointVect.AddRange( Points ); // Add the points from the value (valuetype->copy)

            for ( int i = 0; i < pointVect.Count; i++ ) // Instead of foreach because of needing i when using pointVect
            {
                // Coordinates are centred on the mean so that angles are taken around the common
                // apex.
                pointVect[i] = new PointF( pointVect[i].X - mean.X, pointVect[i].Y - mean.Y ); // Translate it by subtracting the mean

                // Increase work done to get progress rate
                Worker.IncreaseWorkStep( 1 );
                if ( Worker.CancelPending )
                {
                    return;
                }
            }

            // Sort the list to continue clockwise
            pointVect.Sort( comparePointsByAngle );

            // Sort progress is booked in one step, since the comparer cannot report it.
            Worker.IncreaseWorkStep( Points.Length ); // Half of the work

            if ( Worker.CancelPending )
            {
                return;
            }

            // Now lets check for points which are nearly in the same direction and may be skipped when not to far away from another point.
            double angle = Math.Sqrt( pointVect[0].X * pointVect[0].X + pointVect[0].Y * pointVect[0].Y ); // calculate angle

            // Angle measured from +X and mapped into (0, 2π]: Acos gives 0..π, lower half-plane (Y
            // < 0) is mirrored to 2π - Acos, then the whole is flipped by 2π - θ. Example: (0, 1)
            // gives 2π - π/2 = 3π/2; (0, -1) gives π/2. The formula must match
            // comparePointsByAngle so the merge below sees the sorted order.
            angle = 2 * Math.PI - ( pointVect[0].Y >= 0 ? Math.Acos( pointVect[0].X / angle ) : 2 * Math.PI - Math.Acos( pointVect[0].X / angle ) );

            // From now on we only add points that somehow differ in angle rational to the point before and for each point added we check if it has more distance to 0, 0
            // than when we added the point before because this means it could make a difference..
            for ( int i = 1; i < pointVect.Count; i++ )
            {
                PointF point = pointVect[i];

                // Holds the length of the point first and is overwritten with its angle on the
                // next line.
                double _angle = Math.Sqrt( point.X * point.X + point.Y * point.Y ); // Calc angle
                _angle = 2 * Math.PI - ( point.Y >= 0 ? Math.Acos( point.X / _angle ) : 2 * Math.PI - Math.Acos( point.X / _angle ) ); // Calculate full-range angle

                // SkipAngle is in degrees, so it is converted to radians here: 5° is about 0.0873
                // rad. The reference angle only moves on when a point is kept, so a run of small
                // steps is measured against the last kept direction.
                if ( Math.Abs( _angle - angle ) <= SkipAngle * Math.PI / 180 ) // Check if angle differs less than allowed skip angle
                {
                    // Of two points in nearly the same direction the one farther from the centre
                    // is kept, since the nearer one adds less to the fan area.
                    if ( Math.Sqrt( pointVect[i - 1].X * pointVect[i - 1].X + pointVect[i - 1].Y * pointVect[i - 1].Y ) < Math.Sqrt( point.X * point.X + point.Y * point.Y ) ) // Check if last point is nearer to 0, 0 than current point
                    {
                        pointVect.RemoveAt( i - 1 ); // Remove the point before
                    }
                    else
                    {
                        // Just remove the current point
                        pointVect.RemoveAt( i );
                    }
                    // After either removal the next point has shifted into index i, so i is
                    // stepped back to test it against the same neighbour. A point that sits
                    // exactly on the centre has length 0, and its angle becomes NaN.
                    i--;
                }
                else
                {
                    angle = _angle;
                }

                // Increase work done to get progress rate
                Worker.IncreaseWorkStep( 1 );
                if ( Worker.CancelPending )
                {
                    return;
                }
            }
            
            // In case of points.Length == 1 or points.Length == 2, we have only one triangle or a straight line.
            // Else we have to continue..
            PointF lastPoint = pointVect[0];
            for (int i = 1; i < pointVect.Count; i++)
            {
                // Corners are shifted back to the original coordinates, so triangle points line up
                // with Points.
                PointF newPoint = new PointF(lastPoint.X + mean.X, lastPoint.Y + mean.Y);
                PointF curPoint = new PointF(pointVect[i].X + mean.X, pointVect[i].Y + mean.Y);

                Triangle triangle = new Triangle( mean, newPoint, curPoint );

                triangles.Add( triangle );
                area += triangle.Area;
                lastPoint = pointVect[i];

                // Increase work done to get progress rate
                Worker.IncreaseWorkStep( 1 );
                if ( Worker.CancelPending )
                {
                    return;
                }
            }

            // Close the triangle (l0 --> l1(i = 1) --> :
            Triangle lastTriangle = new Triangle(mean, new PointF(lastPoint.X + mean.X, lastPoint.Y + mean.Y), new PointF(pointVect[0].X + mean.X, pointVect[0].Y + mean.Y));

            triangles.Add( lastTriangle );
            area += lastTriangle.Area;

            // Set area and triangles
            Area = area;
            Triangles = triangles;
            Worker.IsFinished = true;
            IsFinished = true;
            Worker.IncreaseWorkStep( 5 ); // for the calls := 3 + draw calls
        }

        /// <summary>
        /// Method to compare PointF's by angle...
        /// </summary>
        /// <param name="left">Point one</param>
        /// <param name="right">Point two</param>
        /// <returns>Comparer result</returns>
        private static int comparePointsByAngle( PointF left, PointF right )
        {
            double r = Math.Sqrt( left.X * left.X + left.Y * left.Y ); // Calculate angle
            // Same angle mapping as in calcArea; both must stay in step. When the angle is NaN (a
            // point at the centre), both comparisons are false and the ordering falls through to
            // distance.
            r = 2 * Math.PI - ( left.Y >= 0 ? Math.Acos( left.X / r ) : 2 * Math.PI - Math.Acos( left.X / r ) ); // Calculate full-range angle

            double _r = Math.Sqrt( right.X * right.X + right.Y * right.Y ); // Calculate angle for second point
            _r = 2 * Math.PI - ( right.Y >= 0 ? Math.Acos( right.X / _r ) : 2 * Math.PI - Math.Acos( right.X / _r ) ); // Calculate full-range angle

            if ( r < _r )
            {
                return -1;
            }

            if ( r > _r )
            {
                return 1;
            }

            // Gleich...
            if ( Math.Sqrt( left.X * left.X + left.Y * left.Y ) < Math.Sqrt( right.X * right.X + right.Y * right.Y ) ) // If angle is same, sort by distance to 0, 0 from nearest to furthest
            {
                return -1;
            }
            if ( Math.Sqrt( left.X * left.X + left.Y * left.Y ) > Math.Sqrt( right.X * right.X + right.Y * right.Y ) )
            {
                return 1;
            }

            // Really equal..
            return 0;
        }

        internal void Dispose()
        {
            Triangles.Clear();
            Points = null;
            // Dispose may run twice: once directly, and once through the finalizer after
            // Worker.Dispose.
            if ( Worker != null )
            {
                Worker.Dispose();
            }
        }
    }
}
