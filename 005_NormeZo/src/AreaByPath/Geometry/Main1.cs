/*
 * Planar geometry helpers for segments, points and triangles, all comparing coordinates through
 * the shared absolute tolerance in WithEpsilon. Each Point carries its polar angle and radius
 * relative to the origin point it was built with. Edges take their angle range and rotation from
 * those point values, so the points must exist with their angles set before edges are made from
 * them. Edge2.pointOfIntersection is the core routine: the segment tests, the two-ray
 * point-in-polygon test, the polygon check and the triangle touch check all call it and branch on
 * its CutReturnMode result. Triangle2 builds its three sides as Edge2 objects and answers area and
 * containment questions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AreaByPath.Geometry
{
    /// <summary>
    /// Tolerance comparisons for doubles: values closer than Epsilon count as equal, and the
    /// ordering tests check for equality first, e.g. isGreater(1.00000005, 1.0) is false because
    /// the gap 5e-8 is below 1e-7.
    /// </summary>
    public class WithEpsilon
    {
        /// <summary>
        /// Absolute tolerance read by every comparison below; as a public static field, changing it
        /// changes the results of all geometry code at once, and it does not scale with coordinate
        /// size.
        /// </summary>
        public static double Epsilon = 1e-7; // Once for all objects

        public static bool isEqual(double x0, double x1)
        {
            return (Math.Abs((x0) - (x1)) < Epsilon);
        }
        public static bool isGreater(double x0, double x1)
        {
            // Strict tests return false inside the tolerance band, while the ...Equal variants
            // below return true there.
            if (isEqual(x0, x1)) return false;
            return (x0 > x1);
        }
        public static bool isSmaller(double x0, double x1)
        {
            if (isEqual(x0, x1)) return false;
            return (x0 < x1);
        }
        public static bool isGreaterEqual(double x0, double x1)
        {
            if (isEqual(x0, x1)) return true;
            return (x0 > x1);
        }
        public static bool isSmallerEqual(double x0, double x1)
        {
            if (isEqual(x0, x1)) return true;
            return (x0 < x1);
        }
    }

    /// <summary>
    /// Segment between two points holding its line form, its direction angle, the range of its
    /// endpoints' polar angles and public state flags; equality is either by identity of the
    /// endpoint objects or by coordinates, in either order.
    /// </summary>
    public class Edge2 : IEquatable<Edge2>
    {
        /// <summary>
        /// Endpoints in the order given; direction angle and rotation depend on this order, slope
        /// and intercept do not.
        /// </summary>
        public Point _p1;
        public Point _p2;

        /// <summary>
        /// ax +b = y
        /// </summary>
        public double _m;
        /// <summary>
        /// Intercept derived from _m and _p1; for vertical edges _m is positive infinity and this
        /// value holds no usable intercept, so vertical cases are handled by x coordinate instead.
        /// </summary>
        public double _b;
        /// <summary>
        /// Direction angle from atan alone, between -π/2 and π/2; _angleCW is the same direction
        /// spread over [0, 2π).
        /// </summary>
        private double _angle;

        public double _angleCW;
        /// <summary>
        /// True when the edge crosses the positiveXAxis edge passed to the three-argument
        /// constructor; stays false for edges made with the two-argument constructor.
        /// </summary>
        public bool _isZeroCrossing;
        /// <summary>
        /// Stays None unless set by the three-argument constructor.
        /// </summary>
        public RotationType _rotation;

        /// <summary>
        /// Smaller and larger of the endpoints' polar angles, read from the points once at
        /// construction.
        /// </summary>
        private double _minAngleCW;
        private double _maxAngleCW;

        public bool IsClockwise { get { return _rotation == RotationType.Clockwise; } }

        /// <summary>
        /// Radii and angles come from the endpoints' own _r and _angleCW, so they are relative to
        /// whatever origin each point was built with.
        /// </summary>
        public double MaxRadius { get { return Math.Max(_p1._r, _p2._r); } }
        public double MinRadius { get { return Math.Min(_p1._r, _p2._r); } }
        public double DownerAngleCW { get { return _minAngleCW; } }
        public double UpperAngleCW { get { return _maxAngleCW; } }

        /// <summary>
        /// Within this file these flags only affect ToString mode 3 and are cleared by
        /// setAllStatesFalse.
        /// </summary>
        public bool NewInsertEdge { get; set; } = false;
        public bool Checked_CuttingEdgeNormal { get; set; } = false;
        public bool Checked_CuttingEdgeGravity { get; set; } = false;
        public bool Checked_NewTriangle { get; set; } = false;
        public bool Checked_OldTriangles { get; set; } = false;
        public bool Checked_Obsolete { get; set; } = false;

        public enum RotationType
        {
            None,
            Clockwise,
            AntiClockwise
        }

        /// <summary>
        /// Builds the edge first, then derives zero crossing and rotation against the axis edge,
        /// which must be non-null because its pointOfIntersection is called.
        /// </summary>
        public Edge2(Point point1, Point point2, Edge2 positiveXAxis) : this (point1, point2) { setClockWiseAndZeroCrossing(positiveXAxis); }

        /// <summary>
        /// Slope must be computed before intercept because calcB reads it; the endpoints' angles
        /// must already be set.
        /// </summary>
        public Edge2(Point point1, Point point2)
        {
            _p1 = point1;
            _p2 = point2;

            _m = calcM(_p1, _p2);
            _b = calcB(_m, _p1);

            _minAngleCW = Math.Min(_p1._angleCW, _p2._angleCW);
            _maxAngleCW = Math.Max(_p1._angleCW, _p2._angleCW);

            calcAngle();
        }

        public override string ToString()
        {
            return ToString(0, 3);
        }

        /// <summary>
        /// Detail grows with mode: 0 gives coordinates, 1 adds rotation and zero crossing, 2 adds
        /// endpoint angles, 3 adds the state flags; a negative mode gives an empty string, and each
        /// line starts with indent spaces.
        /// </summary>
        public string ToString(int indent, int mode)
        {
            string blanks = "";
            for (int i = 0; i < indent; i++) blanks += " ";
            string txt = "";
            if (mode >= 0)
            {
                txt += string.Format("{0}({1,5:##0.#}:{2,5:##0.#})({3,5:##0.#}:{4,5:##0.#})\n",
                                        blanks, _p1.X, _p1.Y, _p2.X, _p2.Y);
            }
            if (mode >= 1)
            {
                txt += string.Format("{0}cw:{1}, zc:{2}\n", blanks, _rotation, (_isZeroCrossing == true) ? 1 : 0);
            }
            if (mode >= 2)
            {
                txt += string.Format("{0}a:({1,4}:{2,4})\n", blanks, _p1._angleCW, _p2._angleCW);
            }
            if (mode >= 3)
            {
                txt += string.Format("{0}ni:{1} cn:{2} cg:{3} nt:{4} ot:{5} ob:{6}\n",
                                        blanks, NewInsertEdge ? 1 : 0,
                                        Checked_CuttingEdgeNormal ? 1 : 0, Checked_CuttingEdgeGravity ? 1 : 0,
                                        Checked_NewTriangle ? 1 : 0,
                                        Checked_OldTriangles ? 1 : 0, Checked_Obsolete ? 1 : 0);
            }
            return txt;
        }

        /// <summary>
        /// Slope, intercept and the min/max angles do not depend on endpoint order, so only the
        /// direction angle is recomputed.
        /// </summary>
        public void invertPoints()
        {
            Point p = _p1;
            _p1 = _p2;
            _p2 = p;
            calcAngle();
        }

        /// <summary>
        /// Order-independent match on the very same Point objects by reference, not on coordinates;
        /// Equals2D is the coordinate version.
        /// </summary>
        public bool Equals(Edge2 other)
        {
            if ((_p1 == other._p2 && _p2 == other._p1) ||
                 (_p1 == other._p1 && _p2 == other._p2))
                return true;
            return false;
        }

        /// <summary>
        /// Coordinate match within Epsilon in either endpoint order; a null edge gives false.
        /// </summary>
        internal bool Equals2D(Edge2 other)
        {
            if (other == null) return false;

            if (_p1.Equals2D(other._p1) && _p2.Equals2D(other._p2)) return true;
            if (_p1.Equals2D(other._p2) && _p2.Equals2D(other._p1)) return true;
            return false;
        }

        /// <summary>
        /// An exactly zero run gives positive infinity whatever the edge's direction; e.g. (0,0) to
        /// (2,4) gives 2.
        /// </summary>
        public static double calcM(Point p1, Point p2)
        {
            if (p2.X - p1.X == 0) return double.PositiveInfinity;
            return (p2.Y - p1.Y) / (p2.X - p1.X);
        }

        /// <summary>
        /// Intercept from y = m·x + b at p1; with (1,3) and m 2 this gives 1.
        /// </summary>
        public static double calcB(double m, Point p1) { return p1.Y - m * p1.X; }

        /// <summary>
        /// Direction from _p1 to _p2 mapped to [0, 2π): dx -1, dy 1 gives atan(-1) = -π/4, then π -
        /// π/4 = 3π/4; dx 1, dy -1 gives 2π - π/4 = 7π/4; a zero-length edge gets π/2.
        /// </summary>
        private void calcAngle()
        {
            double savDX = _p2.X - _p1.X;
            double savDY = _p2.Y - _p1.Y;

            // Vertical edges get π/2 upward and -π/2 downward, so a downward vertical edge
            // reads 3π/2.
            _angle = savDX != 0 ? Math.Atan(savDY / savDX) : (savDY < 0 ? -Math.PI / 2.0 : Math.PI / 2.0);
            if (savDX < 0)
            {
                if (savDY < 0) { _angleCW = Math.PI + _angle; }
                else { _angleCW = Math.PI + _angle; }
            }
            else if (savDY < 0) _angleCW = 2 * Math.PI + _angle;
            else _angleCW = _angle;
        }

        /// <summary>
        /// A zero crossing requires a meeting away from the edge's own endpoints:
        /// ExcludeEqualEndPoints drops shared endpoints, and a hit on an endpoint of this edge,
        /// reported as endpoint of the other edge because the axis is the caller, is discarded.
        /// </summary>
        private void setClockWiseAndZeroCrossing(Edge2 positiveXAxis)
        {
            Point savDontCare = new Point();
            CutReturnMode savCrm = positiveXAxis.pointOfIntersection(this, CutMode.ExcludeEqualEndPoints,
                                                                    positiveXAxis._p1, ref savDontCare);
            _isZeroCrossing = (savCrm < CutReturnMode.NoCutting &&
                               savCrm != CutReturnMode.Cut_PointIsEndPointOfOtherEdge) ?
                                true : false;

            // An endpoint at exactly angle 0 gives None; equal nonzero angles leave the default
            // None. Otherwise angle order decides, and a zero crossing flips it: p1 at 6.0 and p2
            // at 0.2 radians reads AntiClockwise, but crossing the axis makes it Clockwise.
            if (_p1._angleCW == 0 || _p2._angleCW == 0) _rotation = RotationType.None;
            else if (_p1._angleCW < _p2._angleCW) _rotation = RotationType.Clockwise;
            else if (_p1._angleCW > _p2._angleCW) _rotation = RotationType.AntiClockwise;
            if (_isZeroCrossing && _rotation == RotationType.Clockwise) _rotation = RotationType.AntiClockwise;
            else if (_isZeroCrossing && _rotation == RotationType.AntiClockwise) _rotation = RotationType.Clockwise;
        }

        public enum CutMode
        {
            Normal,                 // 0
            ExcludeEqualEndPoints,  // 1 if other edges is exact the same this edge isn't cutting any more
            ExcludeCutPointIsEndPoint // 2 if other edge only touches this edge return false
        }

        public enum CutReturnMode
        {
            Cut_Normal,                         // 0
            Cut_PointIsEndPointOfBothEdges,     // 1
            Cut_PointIsEndPointOfThisEdge,      // 2
            Cut_PointIsEndPointOfOtherEdge,     // 3
            /// <summary>
            /// Members before this one are intersections and members from here on are not;
            /// isCutting and the callers compare with &lt;, so member order matters.
            /// </summary>
            NoCutting,                          // 4
            NoCutting_OtherObjectIsNull,        // 5
            NoCutting_CutPointOutOfRange,       // 6
            NoCutting_ExcludedEndPointsIdentical,   // 7
            NoCutting_EdgesAreParallel,             // 8
            NoCutting_EgdesHaveSameLinearFunction,  // 9
        }

        /// <summary>
        /// Discards the cut point, which is computed relative to a default Point at the origin.
        /// </summary>
        public bool isCutting(Edge2 other, CutMode mode)
        {
            Point savCutPoint = new Point();
            Point savZero = new Point();

            return (isCutting(other, mode, savZero, ref savCutPoint));
        }

        public bool isCutting(Edge2 other, CutMode mode, Point zero, ref Point cutPoint)
        {
            return (pointOfIntersection(other, mode, zero, ref cutPoint) < CutReturnMode.NoCutting);
        }

        /// <summary>
        /// Reject by bounding boxes, then by shared endpoints, then solve the two line equations
        /// and check the point against both segments; cutPoint gets angle and radius relative to
        /// zero. Example: (0,0)-(2,2) with m 1, b 0 and (0,2)-(2,0) with m -1, b 2 give x = (0 -
        /// 2)/(-1 - 1) = 1, y = 1, a Cut_Normal.
        /// </summary>
        public CutReturnMode pointOfIntersection(Edge2 other, CutMode mode, Point zero, ref Point cutPoint)
        {
            if (other == null) return CutReturnMode.NoCutting_OtherObjectIsNull;
            // Boxes more than Epsilon apart cannot meet, so no equation is solved and cutPoint is
            // left untouched.
            if (WithEpsilon.isGreater(Math.Min(_p1.X, _p2.X), Math.Max(other._p1.X, other._p2.X)))
                return CutReturnMode.NoCutting_CutPointOutOfRange;
            if (WithEpsilon.isGreater(Math.Min(_p1.Y, _p2.Y), Math.Max(other._p1.Y, other._p2.Y)))
                return CutReturnMode.NoCutting_CutPointOutOfRange;
            if (WithEpsilon.isSmaller(Math.Max(_p1.X, _p2.X), Math.Min(other._p1.X, other._p2.X)))
                return CutReturnMode.NoCutting_CutPointOutOfRange;
            if (WithEpsilon.isSmaller(Math.Max(_p1.Y, _p2.Y), Math.Min(other._p1.Y, other._p2.Y)))
                return CutReturnMode.NoCutting_CutPointOutOfRange;

            // Shared endpoints are found before solving, so collinear or identical edges with a
            // common endpoint report that endpoint; when both endpoints match, _p2 wins, and
            // cutPoint is then the endpoint object itself rather than a new point relative to
            // zero.
            bool bEndPointIsIdentical = false;
            if (_p1.Equals2D(other._p1) || _p1.Equals2D(other._p2))
            {
                cutPoint = _p1;
                bEndPointIsIdentical = true;
            }
            if (_p2.Equals2D(other._p1) || _p2.Equals2D(other._p2))
            {
                cutPoint = _p2;
                bEndPointIsIdentical = true;
            }
            if (bEndPointIsIdentical)
            {
                // Both exclusion modes, values 1 and 2, drop shared endpoints.
                if (mode >= CutMode.ExcludeEqualEndPoints) return CutReturnMode.NoCutting_ExcludedEndPointsIdentical;
                return CutReturnMode.Cut_PointIsEndPointOfBothEdges;
            }

            double x = 0;
            double y = 0;

            // Vertical tests use Epsilon on x rather than the infinite slope; two vertical edges
            // are reported as parallel even when they share the same x.
            if (WithEpsilon.isEqual(_p1.X, _p2.X) && WithEpsilon.isEqual(other._p1.X, other._p2.X))
            {
                return CutReturnMode.NoCutting_EdgesAreParallel;
            }
            else if (WithEpsilon.isEqual(_p1.X, _p2.X))
            {
                // This edge is vertical, so the cut lies at its x on the other edge's line.
                x = _p1.X;
                y = other._m * x + other._b;
            }
            else if (WithEpsilon.isEqual(other._p1.X, other._p2.X))
            {
                x = other._p1.X;
                y = _m * x + _b;
            }
            else
            {
                // Equal slope and intercept within Epsilon means the lines coincide, which is kept
                // apart from merely parallel lines.
                if (WithEpsilon.isEqual(_m, other._m) && WithEpsilon.isEqual(_b, other._b))
                    return CutReturnMode.NoCutting_EgdesHaveSameLinearFunction;
                else if (WithEpsilon.isEqual(_m, other._m))
                    return CutReturnMode.NoCutting_EdgesAreParallel;

                // Solves m1·x + b1 = m2·x + b2 for x.
                x = (_b - other._b) / (other._m - _m);
                y = _m * x + _b;
            }
            // cutPoint is overwritten here even if the range check below rejects the point, so
            // after an out-of-range result it holds the rejected point.
            cutPoint = new Point(x, y, zero);

            //  Koordinaten und Strecken prüfen

            if (mode == CutMode.ExcludeCutPointIsEndPoint)
            {
                // In this mode a computed point outside either segment is rejected by the same
                // range check as the other modes.
                if ( (WithEpsilon.isGreaterEqual(x, _p1.X) &&
                      WithEpsilon.isGreaterEqual(x, _p2.X))
                    ||
                    (WithEpsilon.isGreaterEqual(x, other._p1.X) &&
                     WithEpsilon.isGreaterEqual(x, other._p2.X)) 
                    ||
                    (WithEpsilon.isSmallerEqual(x, _p1.X) &&
                     WithEpsilon.isSmallerEqual(x, _p2.X)) 
                    ||
                    (WithEpsilon.isSmallerEqual(x, other._p1.X) &&
                     WithEpsilon.isSmallerEqual(x, other._p2.X)) 
                    ||
                    (WithEpsilon.isGreaterEqual(y, _p1.Y) &&
                     WithEpsilon.isGreaterEqual(y, _p2.Y)) 
                    ||
                    (WithEpsilon.isGreaterEqual(y, other._p1.Y) &&
                     WithEpsilon.isGreaterEqual(y, other._p2.Y)) 
                    ||
                    (WithEpsilon.isSmallerEqual(y, _p1.Y) &&
                     WithEpsilon.isSmallerEqual(y, _p2.Y)) 
                    ||
                    (WithEpsilon.isSmallerEqual(y, other._p1.Y) &&
                     WithEpsilon.isSmallerEqual(y, other._p2.Y)) 
                  )
                {
                    // The inclusive test above also fires on points equal to an endpoint
                    // coordinate or on axis-aligned edges, so the Normal-mode call decides; it
                    // overwrites cutPoint with the same point, and any other result falls through,
                    // so touching points still come back as a Cut_PointIsEndPoint result.
                    if (pointOfIntersection(other, CutMode.Normal, zero, ref cutPoint) == CutReturnMode.NoCutting_CutPointOutOfRange)
                        return CutReturnMode.NoCutting_CutPointOutOfRange;
                    ; // ok, Cut point is end point. This case is true.
                }
            }
            else
            {
                // A point beyond both endpoints of either segment, in x or in y, by more than
                // Epsilon lies outside that segment.
                if ((WithEpsilon.isGreater(x, _p1.X) &&
                     WithEpsilon.isGreater(x, _p2.X))
                    ||
                    (WithEpsilon.isGreater(x, other._p1.X) &&
                     WithEpsilon.isGreater(x, other._p2.X))
                    ||
                    (WithEpsilon.isSmaller(x, _p1.X) &&
                     WithEpsilon.isSmaller(x, _p2.X))
                    ||
                    (WithEpsilon.isSmaller(x, other._p1.X) &&
                     WithEpsilon.isSmaller(x, other._p2.X))
                    ||
                    (WithEpsilon.isGreater(y, _p1.Y) &&
                     WithEpsilon.isGreater(y, _p2.Y))
                    ||
                    (WithEpsilon.isGreater(y, other._p1.Y) &&
                     WithEpsilon.isGreater(y, other._p2.Y))
                    ||
                    (WithEpsilon.isSmaller(y, _p1.Y) &&
                     WithEpsilon.isSmaller(y, _p2.Y))
                    ||
                    (WithEpsilon.isSmaller(y, other._p1.Y) &&
                     WithEpsilon.isSmaller(y, other._p2.Y))
                   )
                {
                    return CutReturnMode.NoCutting_CutPointOutOfRange;
                }
            }
            // An endpoint of this edge is reported before an endpoint of other.
            if (cutPoint.Equals2D(_p1) || cutPoint.Equals2D(_p2))
                return CutReturnMode.Cut_PointIsEndPointOfThisEdge;
            if (cutPoint.Equals2D(other._p1) || cutPoint.Equals2D(other._p2))
                return CutReturnMode.Cut_PointIsEndPointOfOtherEdge;
            return CutReturnMode.Cut_Normal;
        }

        /// <summary>
        /// Compares only the polar angles of the two _p2 endpoints.
        /// </summary>
        internal bool isBigger(Edge2 newEdge)
        {
            return _p2.isBigger(newEdge._p2);
        }

        /// <summary>
        /// Tests the infinite line, not the segment; vertical lines compare x, others compare y
        /// with m·x + b at an absolute tolerance, e.g. m 2, b 1 and (1,3) gives 3 = 3, on the line.
        /// </summary>
        internal bool isPointOnLine(Point pt)
        {
            if (double.IsPositiveInfinity(_m)) return WithEpsilon.isEqual(pt.X, _p1.X);
            return(WithEpsilon.isEqual(pt.X * _m + _b, pt.Y));
        }

        /// <summary>
        /// Clears all six state flags and leaves the geometry untouched.
        /// </summary>
        internal void setAllStatesFalse()
        {
            NewInsertEdge = false;
            Checked_CuttingEdgeNormal = false;
            Checked_CuttingEdgeGravity = false;
            Checked_NewTriangle = false;
            Checked_OldTriangles = false;
            Checked_Obsolete = false;
        }

        public enum PIP_Result
        {
            OUTSIDE,
            INSIDE,
            ONBOUNDARY
        }

        /// <summary>
        /// Two finite rays of 100000 units start at point, one along +x and one along x = y;
        /// distinct crossings with polygon edges are counted per ray, and the point is INSIDE only
        /// if both counts are odd. Edges beyond the ray ends are not counted.
        /// </summary>
        public static PIP_Result PointInPolygon(Point point, List<Edge2> polygon)
        {
            // Create two auxillary edges from the point, each with the same b (y-Axis),
            // One is parallel with the x-Axis, the other with m = 1
            Edge2 horizontalSearch = new Edge2(point, new Point(point.X + 100000, point.Y));
            Edge2 diagonalSearch = new Edge2(point, new Point(point.X + 100000, point.Y + 100000));

            int HScutCount = 0;
            int DLcutCount = 0;

            Point savEdgeStartPoint = new Point();

            Point hsPoint = point;
            Point dlPoint = new Point();

            // Last counted cut of each ray, starting at the query point; a cut equal to it is not
            // counted again, so a vertex shared by consecutive edges counts once.
            Point savIpsHsPoint = point;
            Point savIpsDlPoint = point;

            for (int i = 0; i < polygon.Count; i++)
            {
                // Check if there is an intersection on the double ray
                CutReturnMode cutMode;
                if ((cutMode = horizontalSearch.pointOfIntersection(polygon[i], CutMode.Normal, savEdgeStartPoint, ref hsPoint)) < CutReturnMode.NoCutting)
                {
                    // A cut at either ray endpoint, the query point or the far end, is reported as
                    // ONBOUNDARY.
                    if (cutMode == CutReturnMode.Cut_PointIsEndPointOfThisEdge ||
                        cutMode == CutReturnMode.Cut_PointIsEndPointOfBothEdges)
                    {
                        return PIP_Result.ONBOUNDARY;
                    }

                    if (!savIpsHsPoint.Equals2D(hsPoint))
                        HScutCount++;
                    savIpsHsPoint = hsPoint;
                }
                 
                // Check if there is an intersection on the diagonal ray
                if ((cutMode = diagonalSearch.pointOfIntersection(polygon[i], CutMode.Normal, savEdgeStartPoint, ref dlPoint)) < CutReturnMode.NoCutting)
                {
                    // Both rays start at the query point and meet nowhere else, so a diagonal cut
                    // equal to hsPoint, which starts as the query point, is taken as on the
                    // boundary.
                    if (hsPoint.Equals2D(dlPoint))
                        return PIP_Result.ONBOUNDARY;
                    if (cutMode == CutReturnMode.Cut_PointIsEndPointOfThisEdge ||
                        cutMode == CutReturnMode.Cut_PointIsEndPointOfBothEdges)
                    {
                        return PIP_Result.ONBOUNDARY;
                    }

                    if (!savIpsDlPoint.Equals2D(dlPoint)) DLcutCount++;
                    savIpsDlPoint = dlPoint;
                }
            }
            // Requiring both counts to be odd means any disagreement between the rays gives
            // OUTSIDE.
            if ( ( HScutCount % 2 != 0) && (DLcutCount % 2 != 0 ))
                return PIP_Result.INSIDE;
            return PIP_Result.OUTSIDE;
        }

        /// <summary>
        /// True if either endpoint is INSIDE. Otherwise each polygon edge is tested: a new distinct
        /// cut on an edge with a different line returns false, a coinciding line reported without a
        /// cut returns false, and the result is true only when exactly two distinct cuts lie on
        /// edges sharing edge's slope and intercept.
        /// </summary>
        public static bool IsIntersection(Edge2 edge, List<Edge2> polygon)
        {
            int intersectionIn = 0;
            int intersectionOut = 0;

            PIP_Result pipP1 = PointInPolygon(edge._p1, polygon);
            if (pipP1 == PIP_Result.INSIDE) return true;
            PIP_Result pipP2 = PointInPolygon(edge._p2, polygon);
            if (pipP2 == PIP_Result.INSIDE) return true;
            if (pipP1 == PIP_Result.OUTSIDE) intersectionOut++;
            else intersectionIn++;
            if (pipP2 == PIP_Result.OUTSIDE) intersectionOut++;
            else intersectionIn++;

            Point savEdgeStartPoint = new Point();
            Point cutPoint = new Point();
            Point ipOld = new Point();
            int cutCount = 0, cutNormalCount = 0, cutPointIsEndPoint = 0, cutPointIsEndOfTarget = 0;
            int equalLinear = 0;

            for (int i = 0; i < polygon.Count; i++)
            {
                CutReturnMode cutMode;
                if ((cutMode = edge.pointOfIntersection(polygon[i], CutMode.Normal, savEdgeStartPoint, ref cutPoint)) < CutReturnMode.NoCutting)
                {
                    // Consecutive cuts at the same point, as at a shared vertex, are counted once.
                    if (!ipOld.Equals2D(cutPoint))
                    {
                        // return false unless both edges lie on the same line
                        if (!(WithEpsilon.isEqual(edge._m, polygon[i]._m) &&
                            WithEpsilon.isEqual(edge._b, polygon[i]._b) ) )
                            return false;

                        // Counts distinct cuts on polygon edges collinear with edge; the result
                        // needs exactly two.
                        ++equalLinear;
                        switch (cutMode)
                        {
                            case CutReturnMode.Cut_Normal: ++cutNormalCount; break;
                            case CutReturnMode.Cut_PointIsEndPointOfBothEdges: ++cutPointIsEndPoint; break;
                            case CutReturnMode.Cut_PointIsEndPointOfOtherEdge: ++cutPointIsEndOfTarget; break;
                            case CutReturnMode.Cut_PointIsEndPointOfThisEdge: ++cutCount; break;
                        }
                    }
                    ipOld = cutPoint;
                }
                else if (cutMode == CutReturnMode.NoCutting_EgdesHaveSameLinearFunction)
                {
                    // A collinear polygon edge that pointOfIntersection reports without a cut ends
                    // the test with false.
                    return false;
                }
            }
            if (equalLinear == 2)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Coordinates plus polar angle and radius measured from the origin point given at
    /// construction; coordinates are read-only afterwards, while angle, radius and _used are public
    /// and writable.
    /// </summary>
    public class Point
    {
        protected double _X;
        protected double _Y;

        public double _angle;
        public double _angleCW;
        public double _r;

        /// <summary>
        /// Starts at 0; within this file it is only printed by ToString mode 3.
        /// </summary>
        public int _used;

        /// <summary>
        /// The origin: coordinates, angles and radius all zero.
        /// </summary>
        public Point()
        {
            _used = 0;
            _X = 0;
            _Y = 0;
            _angle = 0;
            _angleCW = 0;
            _r = 0;
        }


        /// <summary>
        /// Angle and radius are relative to (0,0), since a default Point is the origin.
        /// </summary>
        public Point(double x, double y) : this(x, y, new Point()) { }
        public Point(Point other, Point zero) : this(other.X, other.Y, zero) { }
        /// <summary>
        /// A null zero gives angle 0 and radius 0, because calcAngle and distance both treat a
        /// missing origin that way.
        /// </summary>
        public Point(double x, double y, Point zero)
        {
            _used = 0;
            _X = x;
            _Y = y;
            calcAngle(zero);
            _r = this.distance(zero);
        }

        /// <summary>
        /// Same mapping as Edge2's direction angle, but from zero to this point; a point on zero
        /// gets 0, and (0,-2) from the origin gets 2π - π/2 = 3π/2.
        /// </summary>
        private void calcAngle(Point zero)
        {
            double savDX = (zero != null) ? X - zero.X : 0;
            double savDY = (zero != null) ? Y - zero.Y : 0;

            if (savDX == 0 && savDY == 0)
            {
                _angle = 0;
                _angleCW = 0;
            }
            else
            {
                _angle = savDX != 0 ? Math.Atan(savDY / savDX) : (savDY < 0 ? -Math.PI / 2.0 : Math.PI / 2.0);
                if (savDX < 0)
                {
                    if (savDY < 0) _angleCW = Math.PI + _angle;
                    else _angleCW = Math.PI + _angle;
                }
                else if (savDY < 0) _angleCW = 2 * Math.PI + _angle;
                else _angleCW = _angle;
            }
        }

        public double X { get { return _X; } }
        /// <summary>
        /// Single-precision views of the coordinates.
        /// </summary>
        public float fX { get { return (float)_X; } }
        public double Y { get { return _Y; } }
        public float fY { get { return (float)_Y; } }

        /// <summary>
        /// Compares each coordinate separately within Epsilon, so the tolerance region is a square,
        /// not a circle.
        /// </summary>
        public bool Equals2D(Point other)
        {
            return (WithEpsilon.isEqual(X, other.X) && WithEpsilon.isEqual(Y, other.Y));
        }

        /// <summary>
        /// A null other gives 0 rather than an error; the static overload has no such check.
        /// </summary>
        public double distance(Point other)
        {
            if (other == null) return 0;

            double x = X - other.X;
            double y = Y - other.Y;
            return Math.Sqrt(x * x + y * y);
        }

        public static double distance(Point a, Point b)
        {
            double x = a.X - b.X;
            double y = a.Y - b.Y;
            return (Math.Sqrt(x * x + y * y));
        }

        /// <summary>
        /// Strict comparison of polar angles, without Epsilon.
        /// </summary>
        internal bool isBigger(Point other)
        {
            if (_angleCW > other._angleCW) return true;
            return false;
        }

        public override string ToString()
        {
            return ToString(0, 3);
        }

        /// <summary>
        /// Modes 0 and 1 print coordinates, 2 adds angle and radius, 3 adds _used; a negative mode
        /// gives an empty string.
        /// </summary>
        public string ToString(int indent, int mode)
        {
            string blanks = "";
            for (int i = 0; i < indent; i++) blanks += " ";
            string txt = "";
            if (mode >= 0)
            {
                txt += string.Format("{0}({1,5:##0.#}:{2,5:##0.#})\n",
                                        blanks, X, Y);
            }
            if (mode >= 2)
            {
                txt += string.Format("{0}a:({1,4} r:{2,4:0.####})\n",
                                        blanks, _angleCW, _r);
            }
            if (mode >= 3)
            {
                txt += string.Format("{0}u:{1}\n", blanks, _used);
            }
            return txt;
        }
    }

    /// <summary>
    /// Triangle held as three points and three side edges with a lazily computed area; as a struct,
    /// copies share the point and edge arrays but each keeps its own area cache.
    /// </summary>
    public struct Triangle2
    {
        public Point[] _p;
        public Edge2[] _e;
        /// <summary>
        /// -1 marks the area as not yet computed; a real area is never negative.
        /// </summary>
        double _area;

        /// <summary>
        /// Sides run p0→p1, p1→p2 and p0→p2, so the third side starts at p0 rather than closing the
        /// loop from p2.
        /// </summary>
        public Triangle2(Point point0, Point point1, Point point2)
        {
            _p = new Point[3];
            _e = new Edge2[3];
            _p[0] = point0;
            _p[1] = point1;
            _p[2] = point2;
            _e[0] = new Edge2(_p[0], _p[1]);
            _e[1] = new Edge2(_p[1], _p[2]);
            _e[2] = new Edge2(_p[0], _p[2]);
            _area = -1;
        }

        /// <summary>
        /// The given edge object itself becomes side 0, so its flags are shared with every other
        /// holder of that edge.
        /// </summary>
        public Triangle2(Edge2 edge, Point point)
        {
            _p = new Point[3];
            _e = new Edge2[3];
            _p[0] = edge._p1;
            _p[1] = edge._p2;
            _p[2] = point;
            _e[0] = edge;
            _e[1] = new Edge2(_p[1], _p[2]);
            _e[2] = new Edge2(_p[0], _p[2]);
            _area = -1;
        }

        /// <summary>
        /// Shoelace formula, cached on first call: (0,0), (4,0), (0,3) gives |0 - 12 + 0| / 2 = 6.
        /// </summary>
        public double Area()
        {
            if (_area == -1)
                _area = Math.Abs((_p[1].X * _p[0].Y - _p[0].X * _p[1].Y +
                            _p[2].X * _p[1].Y - _p[1].X * _p[2].Y +
                            _p[0].X * _p[2].Y - _p[2].X * _p[0].Y)) / 2.0;

            return _area;
        }

        /// <summary>
        /// Cross product of p1 - p3 and p2 - p3, giving the orientation of the three points; zero
        /// means collinear.
        /// </summary>
        private double Sign(Point p1, Point p2, Point p3)
        {
            return (p1.X - p3.X) * (p2.Y - p3.Y) - (p2.X - p3.X) * (p1.Y - p3.Y);
        }

        /// <summary>
        /// Orientation of the triangle's own vertices, in the same form as Sign(p1, p2, p3).
        /// </summary>
        private double Sign()
        {
            return (_p[0].X - _p[2].X) * (_p[1].Y - _p[2].Y) - (_p[1].X - _p[2].X) * (_p[0].Y - _p[2].Y);
        }

        /// <summary>
        /// Centroid, with angle and radius relative to (0,0).
        /// </summary>
        private Point midPoint()
        {
            return new Point((_p[0].X + _p[1].X + _p[2].X) / 3, (_p[0].Y + _p[1].Y + _p[2].Y) / 3);
        }

        /// <summary>
        /// Strict interior test: vertices and any point on the infinite line through a side give
        /// false before the sign test runs.
        /// </summary>
        public bool isPointInInnerTriangle(Point pt)
        {
            // Quick exclude: inner triangle has no own points and no own edge
            for (int i = 0; i < 3; i++)
            {
                if (pt.Equals2D(_p[i])) return false;
            }
            for (int i = 0; i < 3; i++)
            {
                // Vertical sides have infinite slope and are matched on their x value.
                if (_e[i].isPointOnLine(pt)) return false;
            }
            return isPointInTriangle(pt);
        }

        /// <summary>
        /// All three signs must agree; e.g. for (0,0), (4,0), (0,3) and the point (1,1) the signs
        /// are 4, 5 and 3, all positive, so the point is inside.
        /// </summary>
        public bool isPointInTriangle(Point pt)
        {
            bool area;
            bool neg1;
            bool neg2;

            neg1 = Sign(pt, _p[0], _p[1]) < 0;
            neg2 = Sign(pt, _p[1], _p[2]) < 0;
            area = Sign(pt, _p[2], _p[0]) < 0;

            // If the point is inside the triangle: every point must have the same
            // relative rotation to the three sides. It doesn't matter if p1 is right
            // and p2 left, but one of both needs to be different.
            return (neg1 == neg2 && neg2 == area);
        }

        /// <summary>
        /// False for an edge equal to a side, true if an endpoint lies strictly inside, otherwise
        /// decided by how edge meets the three sides. E.g. with vertices (0,0), (4,0), (0,3), the
        /// edge (0,0)-(2,1.5) shares (0,0) with two sides and ends on the third, giving two shared
        /// endpoints and one end-point cut, so it returns true.
        /// </summary>
        internal bool isLineTouchingInnerTriangle(Edge2 edge)
        {
            // Are points the same?
            if (edge.Equals2D(_e[0])) return false;
            if (edge.Equals2D(_e[1])) return false;
            if (edge.Equals2D(_e[2])) return false;
            if (isPointInInnerTriangle(edge._p1)) return true; // Not equal, but touching one point only
            if (isPointInInnerTriangle(edge._p2)) return true; // Not equal, but touching the other point only

            Point savEdgeStartPoint = new Point();
            Point cutPoint = new Point();

            // cutNormalCount counts proper crossings, cutPointIsEndOfTarget shared endpoints, and
            // cutPointIsEndPoint cuts at an endpoint of only one edge that lie on that side's
            // line.
            int cutNormalCount = 0, cutPointIsEndPoint = 0, cutPointIsEndOfTarget = 0;
            int equalLinear = 0;

            for (int i = 0; i < 3; i++)
            {
                Edge2.CutReturnMode cutMode = Edge2.CutReturnMode.Cut_Normal;
                if ((cutMode = edge.pointOfIntersection(_e[i], Edge2.CutMode.Normal, savEdgeStartPoint, ref cutPoint)) < Edge2.CutReturnMode.NoCutting)
                {
                    if (cutMode == Edge2.CutReturnMode.Cut_Normal) cutNormalCount++;
                    else if (cutMode == Edge2.CutReturnMode.Cut_PointIsEndPointOfBothEdges)
                    {
                        cutPointIsEndOfTarget++;
                    }
                    else
                    {
                        if (_e[i].isPointOnLine(cutPoint)) cutPointIsEndPoint++;
                    }
                    if (cutMode == Edge2.CutReturnMode.NoCutting_EgdesHaveSameLinearFunction)
                        equalLinear++;
                }
            }
            if (equalLinear > 0) return false;

            // The interior is reached by a proper crossing, by two single-endpoint cuts, or by a
            // shared vertex plus one such cut.
            if (cutPointIsEndPoint == 2 || cutNormalCount >= 1 || (cutPointIsEndOfTarget >= 1 && cutPointIsEndPoint == 1))
                return true;
            return false;
        }
    }
}
