/*
 * Measures the area enclosed by a chain of points as seen from their centroid. It keeps an outline
 * of edges sorted by angle around that centre and sums the triangles each edge forms with the
 * centre. calcSurroundedArea runs either directly or on the Worker thread through DoWork, adds one
 * edge per input vertex and passes it to processNewEdge. processNewEdge finds the angular range
 * the edge covers, splits existing edges it crosses, then removes edges hidden inside the new or
 * older triangles. Edge indices are walked circularly, forward or backward by the new edge's
 * orientation, and every run rebuilds the shared _edgeList, _pointList, point _used counts and
 * _saeControl bounds.
 */
using AreaByPath.Geometry;

using ZenriRix;

using NormeZo;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

using Point = AreaByPath.Geometry.Point;


namespace AreaByPath
{
    public class SurroundedArea
    {
        public const int MaxValue = 100000;

        /// <summary>
        /// Angles of 0, 90, 180, 270 and 360 degrees expressed in radians.
        /// </summary>
        private const double w000 = 0d;
        private const double w090 = 1.5707963267948966;
        private const double w180 = 3.141592653589793;
        private const double w270 = 4.71238898038469;
        private const double w360 = 6.283185307179586;


        #region fields


        /// <summary>
        /// Mean of all input vertices, recomputed on each run; every Point is built relative to it,
        /// so its _angleCW and _r are polar coordinates around this centre.
        /// </summary>
        public Point _gravityCenter;

        /// <summary>
        /// Edge from the centre to a point 100000 units to its right, passed to every Edge2 built
        /// here as the reference direction for edge angles.
        /// </summary>
        public Edge2 _positiveXAxis;

        /// <summary>
        /// Filled only at the end of a run by calcTriangleListAndArea, one triangle per edge with
        /// distinct end angles.
        /// </summary>
        public List<Triangle2> _triangleList = new List<Triangle2>();

        public double _area;

        /// <summary>
        /// Current outline, kept in angular order by sortedInsertByAngle; add to it through
        /// edgeList_sortedInsertByAngle and take from it through edgeList_Remove so the point _used
        /// counts stay in step.
        /// </summary>
        public List<Edge2> _edgeList = new List<Edge2>();

        /// <summary>
        /// Every point seen in a run (centre, vertices, cut points) in angular order; edge
        /// endpoints are matched to these entries by Equals2D to read and update their _used
        /// counts.
        /// </summary>
        public List<Point> _pointList = new List<Point>();

        /// <summary>
        /// Index where the current tested walk began; the tested steppers return -1 and reset it to
        /// -1 when they come back to it, which ends the walk loops.
        /// </summary>
        private int _ixStart = -1;

        /// <summary>
        /// Holds the edges just outside the range touched by the edge being processed, plus that
        /// edge's orientation, so the range can be found again after edges are split or removed.
        /// </summary>
        public StartAndEndController _saeControl = new StartAndEndController();

        public Worker Worker { get; set; }

        /// <summary>
        /// Input for the threaded run; calcSurroundedArea also reads Points.Length for progress, so
        /// it must be set even when calling that method directly.
        /// </summary>
        public PointF[] Points { get; set; }

        #endregion // fields


        #region tracing fields


        /// <summary>
        /// Counter slots: 0 edges processed, 1 and 2 cutting walks in Normal and Gravity mode, 3
        /// new-triangle deletion, 4 old-triangle deletion, 5 obsolete-edge pass.
        /// </summary>
        public const int NbCounter = 6;

        /// <summary>
        /// Loop iterations per slot across the whole run; reset at the start of calcSurroundedArea.
        /// </summary>
        public int[] _nbCounterLoopsAllRuns = new int[6];

        /// <summary>
        /// Loop iterations per slot for the latest edge only; reset at the start of every
        /// processNewEdge.
        /// </summary>
        public int[] _nbCounterLoopsLastRun = new int[6];

        /// <summary>
        /// Iterations per slot that passed the angle filter and were really tested, across the
        /// whole run.
        /// </summary>
        public int[] _nbCounterReallyTestedAllRuns = new int[6];

        public int[] _nbCounterReallyTestedLastRun = new int[6];

        #endregion // tracing fields


        #region constructor


        /// <summary>
        /// Binds DoWork as the worker's job, so calcSurroundedAreaAsync runs it on the worker
        /// thread.
        /// </summary>
        public SurroundedArea()
        {
            Worker = new Worker(new Worker.WorkFunc(DoWork));
        }


        #endregion // constructor


        #region threaded stuff


        ~SurroundedArea()
        {
            Worker.Dispose();
        }


        /// <summary>
        /// Thread entry point; resets progress before running the calculation on Points.
        /// </summary>
        void DoWork()
        {
            Worker.WorkStep = 0;
            // Progress total: per vertex one step for each edge reset plus one for the vertex,
            // then one per vertex for the centroid sum, six for the counter reset and two more.
            // With 4 points and no edges yet: 4*1 + 4 + 6 + 2 = 16; the total is recomputed as
            // edges appear.
            Worker.TotalWork = Points.Length * (_edgeList.Count + 1) + Points.Length + 6 + 2;
            calcSurroundedArea(Points);
        }


        public void calcSurroundedAreaAsync()
        {
            StartWorkerThread();
        }


        /// <summary>
        /// Requests cancellation and polls every 50 ms until the previous job stops, then starts a
        /// fresh one, since both would share this object's lists.
        /// </summary>
        protected virtual void StartWorkerThread()
        {
            if (Worker == null) return;
            // Cleared first so callers cannot read a finished flag from the previous run while the
            // new one is pending.
            Worker.IsFinished = false;
            while (Worker.IsBusy)
            {
                Trace.WriteLine(String.Format("{0}: Worker is busy. Trying to cancel workthread...", DateTime.Now));
                Worker.Cancel();
                System.Threading.Thread.Sleep(50);
            }
            Worker.Start();
        }


        #endregion // threaded stuff


        /// <summary>
        /// initialize start and end edge
        /// </summary>
        private void saeControl_Init(Edge2 newEdge)
        {
            Edge2 startEdge = null;
            Edge2 endEdge = null;

            _saeControl._isClockwise = newEdge.IsClockwise;
            calcStartAndEndEdge(
                newEdge,
                ref startEdge,
                ref endEdge);

            // Fallback for an empty list, where both edges are null.
            _saeControl._preStartEdge = startEdge;
            _saeControl._postEndEdge = endEdge;

            Int32 ixStart = _edgeList.FindIndex((item) => { return item.Equals2D(startEdge); });
            Int32 ixEnd = _edgeList.FindIndex((item) => { return item.Equals2D(endEdge); });

            // The neighbours are taken with untested steps, so they wrap around the list without
            // touching _ixStart.
            if (ixStart != -1)
            {
                _saeControl._preStartEdge = _edgeList[previousIxEdge(ixStart, newEdge.IsClockwise, false)];
            }
            if (ixEnd != -1)
            {
                _saeControl._postEndEdge = _edgeList[nextIxEdge(ixEnd, newEdge.IsClockwise, false)];
            }
        }


        /// <summary>
        /// Builds the outline for the given vertices and returns its area, or -1 if the worker asks
        /// to cancel at any checkpoint. Each vertex adds the edge from the previous vertex, or from
        /// the centre for the first one. The area is summed only after all vertices are processed.
        /// An empty array divides by zero when the centroid is computed, which yields NaN
        /// coordinates.
        /// </summary>
        public double calcSurroundedArea(PointF[] vertex)
        {
            #region init


            StopWatchProfilerList.doProfiling(DoProfiling);
            StopWatchProfilerList.setWatchList("Triangulator CalcSurroundedArea");
            StopWatchProfilerList.ActualList.clear();
            StopWatchProfilerList.ActualList.watchPoint("calcSurroundedArea mark complete");


            Int32 nbVertex = vertex.Length;
            _edgeList.Clear();
            _pointList.Clear();
            _triangleList.Clear();
            _gravityCenter = null; // the new centre is not measured from the last run's
            //   need a lot more, because not the same edge and point will be used in _pointList !!!
            _edgeList.Capacity = nbVertex * 2;
            _pointList.Capacity = nbVertex * 2;
            _triangleList.Capacity = nbVertex * 2;

            // Recomputed at every checkpoint because the edge count, and so the expected total,
            // changes while the run goes on.
            Worker.TotalWork = Points.Length * (_edgeList.Count + 1) + Points.Length + 6 + 2;

            Worker.IncreaseWorkStep(1);
            if (Worker.CancelPending) return -1;

            // Resets the whole-run counters; these six loop passes are the 6 in the progress
            // formula.
            for (Int32 i = 0; i < NbCounter; i++)
            {
                _nbCounterLoopsAllRuns[i] = 0;
                _nbCounterReallyTestedAllRuns[i] = 0;

                Worker.TotalWork = Points.Length * (_edgeList.Count + 1) + Points.Length + 6 + 2;

                Worker.IncreaseWorkStep(1);
                if (Worker.CancelPending) return -1;
            }


            Double gravCenterX = 0;
            Double gravCenterY = 0;
            for (Int32 i = 0; i < nbVertex; i++)
            {
                gravCenterX += vertex[i].X;
                gravCenterY += vertex[i].Y;

                Worker.TotalWork = Points.Length * (_edgeList.Count + 1) + Points.Length + 6 + 2;

                Worker.IncreaseWorkStep(1);
                if (Worker.CancelPending) return -1;
            }
            gravCenterX /= nbVertex;
            gravCenterY /= nbVertex;

            // The centre's own reference is null because of the assignment above, so it gets no
            // polar coordinates relative to an older centre.
            _gravityCenter = new Point(gravCenterX, gravCenterY, _gravityCenter);

            // The centre must be in _pointList: the first edge starts at it, and
            // edgeList_sortedInsertByAngle looks up both endpoints there to raise their _used
            // counts.
            sortedInsertByAngle(_gravityCenter, ref _pointList);

            // insert the x-axis
            _positiveXAxis = new Edge2(_gravityCenter, new Point(_gravityCenter.X + 100000, _gravityCenter.Y, _gravityCenter));


            #endregion // init


            #region processNewEdges

            Point newPrevPoint = null;
            for (Int32 i = 0; i < nbVertex; i++)
            {
                // Clears the per-edge check flags so the markers set for the previous vertex do
                // not carry over.
                for (Int32 j = 0; j < _edgeList.Count; j++)
                {
                    _edgeList[j].setAllStatesFalse();

                    Worker.TotalWork = Points.Length * (_edgeList.Count + 1) + Points.Length + 6 + 2;

                    Worker.IncreaseWorkStep(1);
                    if (Worker.CancelPending) return -1;
                }

                // Each vertex becomes a point in polar form around the centre before its edge is
                // made.
                Point newPoint = new Point(vertex[i].X, vertex[i].Y, _gravityCenter);
                sortedInsertByAngle(newPoint, ref _pointList);

                Edge2 newEdge = null;

                if (i == 0)
                {
                    newEdge = new Edge2(_gravityCenter, newPoint, _positiveXAxis);
                }
                else
                {
                    newEdge = new Edge2(newPrevPoint, newPoint, _positiveXAxis);
                }
                // The chain opens at the centre; each later edge joins consecutive vertices, and
                // newPrevPoint carries the previous vertex into the next pass.
                newEdge.NewInsertEdge = true;
                newPrevPoint = newPoint;

                processNewEdge(newEdge);

                Worker.TotalWork = Points.Length * (_edgeList.Count + 1) + Points.Length + 6 + 2;

                Worker.IncreaseWorkStep(1);
                if (Worker.CancelPending) return -1;
            }


            #endregion // processNewEdges


            // calculate area of all triangles
            _area = calcTriangleListAndArea();

            StopWatchProfilerList.ActualList.stopActualWatch();
            if (DoProfiling)
            {
                Trace.WriteLine(String.Format("{0}", StopWatchProfilerList.ActualList));
            }
            // Cancellation is checked again after the area pass, so a cancelled run returns -1 and
            // never sets IsFinished.
            if (Worker.CancelPending) return -1;

            Worker.IsFinished = true;

            Worker.TotalWork = Points.Length * (_edgeList.Count + 1) + Points.Length + 6 + 2;

            Worker.IncreaseWorkStep(1);

            return _area;
        }


        /// <summary>
        /// returns the edge near the newEdge e.g. startedge is BEHIND the newEdge
        /// </summary>
        /// <returns></returns>
        private Int32 getIxStartEdge()
        {
            // Looks up the stored pre-start edge and steps one place in the walk direction, giving
            // the first edge of the affected range. If the edge is not found, FindIndex gives -1
            // and the untested step turns that into index 0 when clockwise or the last index
            // otherwise.
            return nextIxEdge(_edgeList.FindIndex((item) => { return item.Equals2D(_saeControl._preStartEdge); }), _saeControl._isClockwise, false);
        }


        /// <summary>
        /// returns the edge near the newEdge e.g. endEdge is BEFORE the newEdge
        /// </summary>
        /// <returns></returns>
        private Int32 getIxEndEdge()
        {
            // Mirror of getIxStartEdge: one step back from the post-end edge gives the last edge
            // of the range.
            return previousIxEdge(_edgeList.FindIndex((item) => { return item.Equals2D(_saeControl._postEndEdge); }), _saeControl._isClockwise, false);
        }


        /// <summary>
        /// returns the edge near the newEdge e.g. startedge is BEHIND the newEdge
        /// </summary>
        /// <returns></returns>
        private Edge2 getStartEdgeFromPreStartEdge()
        {
            return _edgeList[getIxStartEdge()];
        }


        /// <summary>
        /// returns the edge near the newEdge e.g. endEdge is BEFORE the newEdge
        /// </summary>
        /// <returns></returns>
        private Edge2 getEndEdgeFromPostEndEdge()
        {
            return _edgeList[getIxEndEdge()];
        }


        /// <summary>
        /// Handles one new edge in a fixed order: find its range, cut existing edges with it, cut
        /// again with the line from the centre to its end point, then run three deletion passes.
        /// The cuts come first so the deletion passes see the split pieces. If the Normal cut
        /// reports nothing to insert, the edge lies inside the outline and the rest is skipped.
        /// </summary>
        private void processNewEdge(Edge2 newEdge)
        {
            for (Int32 i = 0; i < NbCounter; i++)
            {
                _nbCounterLoopsLastRun[i] = 0;
                _nbCounterReallyTestedLastRun[i] = 0;
            }

            _nbCounterLoopsLastRun[0]++;
            _nbCounterLoopsAllRuns[0]++;
            _nbCounterReallyTestedLastRun[0]++;
            _nbCounterReallyTestedAllRuns[0]++;

            saeControl_Init(newEdge);

            if (!checkForCuttingEdges(newEdge, Mode.Normal)) return;

            Edge2 secondEdge = new Edge2(_gravityCenter, newEdge._p2, _positiveXAxis);
            checkForCuttingEdges(secondEdge, Mode.Gravity);

            deleteEdgesAndPointsInNewTriangle(newEdge);

            deleteEdgesAndPointsInOldTriangles01(newEdge);

            deleteObsoleteEdgesAndPoints(newEdge);
        }


        /// <summary>
        /// Walks the affected range and splits every crossed edge at the crossing point. In Normal
        /// mode it also cuts newEdge itself into pieces between the crossings. It returns true when
        /// pieces were added to the outline. Removals and inserts are done after the walk so the
        /// indices used during the walk stay valid. Lists of fewer than three edges take the
        /// shortcuts below.
        /// </summary>
        private Boolean checkForCuttingEdges(Edge2 newEdge, Mode mode)
        {            
            if (mode == Mode.Gravity)
            {
                if (_edgeList.Count < 3) return false;
            }

            if (mode == Mode.Normal)
            {
                // Too few edges to enclose anything yet: the edge is added as it stands.
                if (_edgeList.Count < 3)
                {
                    edgeList_sortedInsertByAngle(newEdge);
                    return true;
                }
            }

            List<Point> cuttingPointList = new List<Point>();
            List<Edge2> obsoleteEdgeList = new List<Edge2>();
            List<Edge2> insertEdgeList = new List<Edge2>();

            // The points are copies made relative to the centre. Both ends are seeded so that,
            // after sorting the crossings between them by distance from the first end, consecutive
            // entries bound the pieces of newEdge.
            sortedInsertByDistance(new Point(newEdge._p1, _gravityCenter), ref cuttingPointList);
            sortedInsertByDistance(new Point(newEdge._p2, _gravityCenter), ref cuttingPointList);

            Int32 ixStartEdge = getIxStartEdge();
            Int32 ixEndEdge = getIxEndEdge();

            Boolean cuttingMade = false;
            // Also stores the walk start in _ixStart, so the tested stepping below stops after one
            // full turn even if ixEndEdge is never met.
            Int32 ixEdge = setStartIxEdge(ixStartEdge);

            // Compared after the walk: if newEdge reaches no farther out than the nearest tested
            // edge and nothing was cut, it lies inside the outline and is dropped.
            Double max_r_newEdge = (newEdge.MaxRadius);
            Double min_r_CurEdge = (_edgeList[ixEdge].MinRadius);

            while (ixEdge != -1)
            {
                if (mode == Mode.Normal)
                {
                    _nbCounterLoopsLastRun[1]++;
                    _nbCounterLoopsAllRuns[1]++;
                }
                else
                {
                    _nbCounterLoopsLastRun[2]++;
                    _nbCounterLoopsAllRuns[2]++;
                }

                Point cuttingPoint = new Point();

                // Normal mode tests every edge in range. Gravity mode tests only edges with a
                // nonzero lower angle whose span strictly contains the line's upper angle. For an
                // edge crossing angle zero, that span is everything above its upper or below its
                // lower angle. Example: a 1.0 to 2.0 edge is tested for a line at 1.5 but not for
                // one at 2.5.
                if (mode == Mode.Normal ||
                    (mode == Mode.Gravity &&
                        _edgeList[ixEdge].DownerAngleCW != 0 &&
                        ( (!_edgeList[ixEdge]._isZeroCrossing && 
                                newEdge.UpperAngleCW > _edgeList[ixEdge].DownerAngleCW &&
                                newEdge.UpperAngleCW < _edgeList[ixEdge].UpperAngleCW
                          )  ||
                          (_edgeList[ixEdge]._isZeroCrossing && 
                                (newEdge.UpperAngleCW > _edgeList[ixEdge].UpperAngleCW ||
                                newEdge.UpperAngleCW < _edgeList[ixEdge].DownerAngleCW
                                )
                          )
                        )
                    )
                   )
                {
                    if (mode == Mode.Normal)
                    {
                        _edgeList[ixEdge].Checked_CuttingEdgeNormal = true;
                        _nbCounterReallyTestedAllRuns[1]++;
                        _nbCounterReallyTestedLastRun[1]++;
                    }
                    else
                    {
                        _edgeList[ixEdge].Checked_CuttingEdgeGravity = true;
                        _nbCounterReallyTestedAllRuns[2]++;
                        _nbCounterReallyTestedLastRun[2]++;
                    }



                    Double r_newEdge = (_edgeList[ixEdge].MinRadius);
                    if (r_newEdge < min_r_CurEdge)
                    {
                        min_r_CurEdge = r_newEdge;
                    }

                    // calc the cutting point (if any) and puts this point in _pointList and in the "set" of this edge
                    if (newEdge.isCutting(_edgeList[ixEdge], Edge2.CutMode.ExcludeEqualEndPoints, _gravityCenter, ref cuttingPoint))
                    {
                        cuttingMade = true;

                        // Kept in two lists: by distance to cut newEdge into pieces, and by angle
                        // so the new split edges can find their endpoints for the _used counts.
                        sortedInsertByDistance(cuttingPoint, ref cuttingPointList);

                        sortedInsertByAngle(cuttingPoint, ref _pointList);

                        // split into two edges
                        Edge2 e1 = new Edge2(_edgeList[ixEdge]._p1, cuttingPoint, _positiveXAxis);
                        // The halves inherit the original's check flags so they are not treated as
                        // untested.
                        e1.Checked_CuttingEdgeNormal = _edgeList[ixEdge].Checked_CuttingEdgeNormal;
                        e1.Checked_CuttingEdgeGravity = _edgeList[ixEdge].Checked_CuttingEdgeGravity;

                        Edge2 e2 = new Edge2(cuttingPoint, _edgeList[ixEdge]._p2, _positiveXAxis);
                        e2.Checked_CuttingEdgeNormal = _edgeList[ixEdge].Checked_CuttingEdgeNormal;
                        e2.Checked_CuttingEdgeGravity = _edgeList[ixEdge].Checked_CuttingEdgeGravity;

                        this.sortedInsertByAngle(e1, ref insertEdgeList);
                        this.sortedInsertByAngle(e2, ref insertEdgeList);

                        obsoleteEdgeList.Add(_edgeList[ixEdge]);
                    }
                }

                // The end index is compared before stepping, so the end edge itself is still
                // processed.
                if (ixEdge == ixEndEdge)
                break;

                ixEdge = nextIxEdge(ixEdge, _saeControl._isClockwise, true);
            }

            foreach (Edge2 e in obsoleteEdgeList)
            {
                edgeList_Remove(e);
            }

            // Normal mode adds every piece between consecutive points. Gravity mode with a
            // crossing skips the first piece, the one from the centre to the nearest crossing, and
            // keeps only the parts beyond it.
            Int32 starter = 0;
            switch (mode)
            {
                case Mode.Normal:
                    starter = 1;
                    break;
                case Mode.Gravity:
                    starter = cuttingMade ? 2 : 1;
                    break;
            }

            for (Int32 i = starter; i < cuttingPointList.Count; i++)
            {

                Edge2 e = new Edge2(cuttingPointList[i - 1], cuttingPointList[i], _positiveXAxis);
                this.sortedInsertByAngle(e, ref insertEdgeList);
            }

            // Either condition lets the split halves and new pieces in; otherwise all of them are
            // discarded, though crossed edges were already removed above.
            if (max_r_newEdge >= min_r_CurEdge | cuttingMade)
            {
                foreach (Edge2 e in insertEdgeList)
                {
                    e.NewInsertEdge = true;

                    edgeList_sortedInsertByAngle(e);
                }
                return true;
            }

            return false;
        }


        /// <summary>
        /// Splits cutEdge at cutPoint and queues, in angular order, only the halves that do not
        /// touch the inside of the triangle formed by triangleEdge and the centre. Each kept half
        /// copies cutEdge's check flags.
        /// </summary>
        private void cutEdgeAndCheckForTriangleIntersection(Edge2 triangleEdge, 
                                                            Edge2 cutEdge,
                                                            Point cutPoint,
                                                            ref List<Edge2> insertEdgeList)
        {

            Triangle2 newTriangle = new Triangle2(triangleEdge, _gravityCenter);


            // create edge1, check for intersection
            Edge2 edge1 = new Edge2(cutEdge._p1, cutPoint, _positiveXAxis);

            if (!newTriangle.isLineTouchingInnerTriangle(edge1))
            {
                edge1.Checked_CuttingEdgeNormal = cutEdge.Checked_CuttingEdgeNormal;
                edge1.Checked_CuttingEdgeGravity = cutEdge.Checked_CuttingEdgeGravity;

                this.sortedInsertByAngle(edge1, ref insertEdgeList);
            }

            // create edge2, check for intersection
            Edge2 edge2 = new Edge2(cutPoint, cutEdge._p2, _positiveXAxis);
            if (!newTriangle.isLineTouchingInnerTriangle(edge2))
            {
                edge2.Checked_CuttingEdgeNormal = cutEdge.Checked_CuttingEdgeNormal;
                edge2.Checked_CuttingEdgeGravity = cutEdge.Checked_CuttingEdgeGravity;

                this.sortedInsertByAngle(edge2, ref insertEdgeList);
            }
        }


        /// <summary>
        /// Removes every edge in range that overlaps newEdge by angle and reaches into the triangle
        /// between newEdge and the centre, since such edges now lie inside the outline.
        /// </summary>
        private void deleteEdgesAndPointsInNewTriangle(Edge2 newEdge)
        {
            if (_edgeList.Count < 3) return;

            List<Edge2> obsoleteEdgeList = new List<Edge2>();

            Triangle2 newTriangle = new Triangle2(newEdge, _gravityCenter);

            Int32 ixStartEdge = getIxStartEdge();
            Int32 ixEndEdge = getIxEndEdge();

            // Both range ends must still map to list positions after the cutting step.
            if (ixStartEdge < 0 || ixEndEdge < 0)
            {
                throw new Exception("startEdge or endEdge not on edgeList");
            }

            Int32 ixEdge = setStartIxEdge(ixStartEdge);
            while (ixEdge != -1)
            {
                _nbCounterLoopsLastRun[3]++;
                _nbCounterLoopsAllRuns[3]++;


                Edge2 checkEdge = _edgeList[ixEdge];

                // The cheap angle test is done first; only overlapping edges reach the triangle
                // test, which the really-tested counter records.
                if (haveEdgesIntersectingAngles(checkEdge, newEdge))
                {
                    checkEdge.Checked_NewTriangle = true;
                    _nbCounterReallyTestedAllRuns[3]++;
                    _nbCounterReallyTestedLastRun[3]++;

                    if (newTriangle.isLineTouchingInnerTriangle(checkEdge))
                    {
                        obsoleteEdgeList.Add(_edgeList[ixEdge]);
                    }
                }

                if (ixEdge == ixEndEdge)
                    break;

                ixEdge = nextIxEdge(ixEdge, _saeControl._isClockwise, true);
            }

            foreach (Edge2 e in obsoleteEdgeList)
            {
                edgeList_Remove(e);
            }
        }


        /// <summary>
        /// For each edge in range with nonzero angular width, builds its triangle with the centre
        /// and marks every other in-range edge that overlaps it by angle and reaches inside. Edges
        /// already marked are skipped. Removal happens after both loops so indices stay valid.
        /// </summary>
        private void deleteEdgesAndPointsInOldTriangles01(Edge2 newEdge)
        {
            if (_edgeList.Count < 3) return;

            Int32 ixStartEdge = getIxStartEdge();
            Int32 ixEndEdge = getIxEndEdge();
            Int32 ixEdgeBeforeIxEndEdge = ixEndEdge;
 
            Int32 n = 0;

            Int32 ixEdgeChecked = ixStartEdge;
            List<Edge2> obsoleteEdgeList = new List<Edge2>();

            // The outer walk steps untested because the inner walk calls setStartIxEdge and
            // overwrites _ixStart. It ends only on reaching ixEndEdge.
            while (ixEdgeChecked != -1)
            {
                Edge2 edge = _edgeList[ixEdgeChecked];

                // Radial edges, whose two ends share an angle, enclose no triangle and are skipped
                // as containers.
                if (!WithEpsilon.isEqual(edge._p1._angleCW, edge._p2._angleCW))
                {
                    Triangle2 oldTriangle = new Triangle2(edge, _gravityCenter);

                    Int32 ixFromStartEdge = setStartIxEdge(ixStartEdge);
                    while (ixFromStartEdge != -1)
                    {
                        _nbCounterLoopsLastRun[4]++;
                        _nbCounterLoopsAllRuns[4]++;

                        Edge2 checkEdge = _edgeList[ixFromStartEdge];

                        // already checked at this point?
                        if (obsoleteEdgeList.FindIndex((item) => { return item.Equals2D(checkEdge); }) == -1)
                        {
                            if (haveEdgesIntersectingAngles(checkEdge, edge))
                            {
                                checkEdge.Checked_OldTriangles = true;
                                _nbCounterReallyTestedAllRuns[4]++;
                                _nbCounterReallyTestedLastRun[4]++;
                                
                                n++;
                                // does it cross the gravcenter.edge.p2 line?
                                if (oldTriangle.isLineTouchingInnerTriangle(checkEdge))
                                {
                                    obsoleteEdgeList.Add(_edgeList[ixFromStartEdge]);
                                }
                            }
                        }

                        if (ixFromStartEdge == ixEndEdge)
                            break;

                        ixFromStartEdge = nextIxEdge(ixFromStartEdge, _saeControl._isClockwise, true);
                    }
                }

                if (ixEdgeChecked == ixEdgeBeforeIxEndEdge)
                    break;

                ixEdgeChecked = nextIxEdge(ixEdgeChecked, _saeControl._isClockwise, false);
            }

            foreach (Edge2 e in obsoleteEdgeList)
            {
                edgeList_Remove(e);
            }          
        }


        /// <summary>
        /// Collects the distinct endpoints of the edges in range, brackets them with the centre at
        /// both ends and chains them into a closed polyline. It then removes every in-range edge
        /// that Edge2.IsIntersection reports as meeting that chain.
        /// </summary>
        private void deleteEdgesAndPointsInOldTriangles02(Edge2 newEdge)
        {
            if (_edgeList.Count < 3) return;


            Int32 ixStartEdge = getIxStartEdge();
            Int32 ixEndEdge = getIxEndEdge();

            Int32 ixEdge = setStartIxEdge(ixStartEdge);

            List<Point> pointList = new List<Point>();
            List<Edge2> connectList = new List<Edge2>();

            // add all the points from ixStart to newEdge or newEdge2
            pointList.Add(_gravityCenter);

            while (ixEdge != -1)
            {
                // Duplicate endpoints shared by neighbouring edges are added once, checked by
                // Equals2D.
                if (!pointList.Exists((item) => { return item.Equals2D(_edgeList[ixEdge]._p1); }))
                {
                    pointList.Add(_edgeList[ixEdge]._p1);
                }
                if (!pointList.Exists((item) => { return item.Equals2D(_edgeList[ixEdge]._p2); }))
                {
                    pointList.Add(_edgeList[ixEdge]._p2);
                }

                if (ixEdge == ixEndEdge)
                    break;

                ixEdge = nextIxEdge(ixEdge, _saeControl._isClockwise, true);
            }
            pointList.Add(_gravityCenter);

            // add the edges from the points.. (not on new edge OR new edge 2
            Point prePers = pointList[0];
            for (Int32 i = 1; i < pointList.Count; i++)
            {
                connectList.Add(new Edge2(prePers, pointList[i]));
                prePers = pointList[i];
            }

            List<Edge2> obsoleteEdgeList = new List<Edge2>();


            ixEdge = setStartIxEdge(ixStartEdge);
            while (ixEdge != -1)
            {
                _edgeList[ixEdge].Checked_OldTriangles = true;
                if (Edge2.IsIntersection(_edgeList[ixEdge], connectList))
                {
                    obsoleteEdgeList.Add(_edgeList[ixEdge]);
                }

                if (ixEdge == ixEndEdge)
                    break;

                ixEdge = nextIxEdge(ixEdge, _saeControl._isClockwise, true);
            }

            foreach (Edge2 e in obsoleteEdgeList)
            {
                edgeList_Remove(e);
            }            
        }


        /// <summary>
        /// Final clean-up over the range, with three rules that mark an edge. First, it lies on the
        /// same two rays as newEdge but nearer the centre at both ends. Second, it is radial and
        /// one endpoint is shared by three edges. Third, it joins the centre to a point shared by
        /// three edges.
        /// </summary>
        private void deleteObsoleteEdgesAndPoints(Edge2 newEdge)
        {
            if (_edgeList.Count < 3) return;


            List<Edge2> obsoleteEdgeList = new List<Edge2>();

            Int32 ixStartEdge = getIxStartEdge();
            Int32 ixEndEdge = getIxEndEdge();

            if (ixStartEdge < 0 || ixEndEdge < 0)
            {
                throw new Exception("startEdge or endEdge not on edgeList");
            }

            Int32 ixEdge = setStartIxEdge(ixStartEdge);
            while (ixEdge != -1)
            {
                _nbCounterLoopsLastRun[5]++;
                _nbCounterLoopsAllRuns[5]++;


                Edge2 checkEdge = _edgeList[ixEdge];

                // The stored points are used because only they carry the live _used counts.
                Point p1 = _pointList.Find((item) => { return item.Equals2D(checkEdge._p1); });
                Point p2 = _pointList.Find((item) => { return item.Equals2D(checkEdge._p2); });

                
                checkEdge.Checked_Obsolete = true;
                _nbCounterReallyTestedAllRuns[5]++;
                _nbCounterReallyTestedLastRun[5]++;

                // Same end angles as newEdge and strictly smaller radii at both ends means this
                // edge sits directly beneath newEdge.
                if (WithEpsilon.isEqual(p1._angleCW, newEdge._p1._angleCW) &&
                       WithEpsilon.isEqual(p2._angleCW, newEdge._p2._angleCW) &&
                       WithEpsilon.isSmaller(p1._r, newEdge._p1._r) &&
                       WithEpsilon.isSmaller(p2._r, newEdge._p2._r) )
                {
                    obsoleteEdgeList.Add(_edgeList[ixEdge]);
                }

                if (WithEpsilon.isEqual(p1._angleCW, p2._angleCW))
                {
                    if (p1._used == 3 || p2._used == 3)
                    {
                        obsoleteEdgeList.Add(_edgeList[ixEdge]);
                    }
                }

                // A point with angle 0 and radius 0 is the centre itself.
                if (WithEpsilon.isEqual(p1._angleCW, 0) && WithEpsilon.isEqual(p1._r, 0) && p2._used == 3
                    ||
                WithEpsilon.isEqual(p2._angleCW, 0) && WithEpsilon.isEqual(p2._r, 0) && p1._used == 3)
                {
                    obsoleteEdgeList.Add(_edgeList[ixEdge]);
                }

                if (ixEdge == ixEndEdge)
                    break;

                ixEdge = nextIxEdge(ixEdge, _saeControl._isClockwise, true);
            }

            foreach (Edge2 e in obsoleteEdgeList)
            {
                edgeList_Remove(e);
            }
        }


        /// <summary>
        /// calculate area and fill triangelList
        /// </summary>


        private Double calcTriangleListAndArea()
        {
            _triangleList.Clear();
            _area = 0;

            for (int i = 0; i < _edgeList.Count; i++)
            {
                if (!WithEpsilon.isEqual(_edgeList[i]._p1._angleCW, _edgeList[i]._p2._angleCW))
                {
                    Triangle2 triangle = new Triangle2(_edgeList[i], _gravityCenter);
                    _triangleList.Add(triangle);

                    _area += triangle.Area();
                }
            }

            return _area;
        }


        /// <summary>
        /// Tells whether two edges' angular spans around the centre overlap, with epsilon
        /// tolerance. A lower angle of exactly zero is replaced by the upper angle, so such an edge
        /// counts as a single ray. Edges crossing angle zero cover the outside of their stored
        /// range, so they overlap unless the other span sits wholly inside that gap. Two crossing
        /// edges always overlap.
        /// </summary>
        private Boolean haveEdgesIntersectingAngles(Edge2 newEdge, Edge2 edge)
        {

            double lowAngle = edge.DownerAngleCW != 0 ? edge.DownerAngleCW : edge.UpperAngleCW;
            double upperAngle = edge.UpperAngleCW;

            double lowNewEdgeAngle = newEdge.DownerAngleCW != 0 ? newEdge.DownerAngleCW : newEdge.UpperAngleCW;
            double upperNewEdgeAngle = newEdge.UpperAngleCW;

            if (!newEdge._isZeroCrossing)
            {
                if (!edge._isZeroCrossing)  // and newEdge not zero-crossing
                {
                    // Both plain spans: closed-interval overlap. Example: 1.0 to 2.0 against 1.5
                    // to 3.0 gives true; against 2.5 to 3.0 gives false, because 2.0 is below 2.5.
                    if (WithEpsilon.isSmallerEqual(lowAngle, upperNewEdgeAngle) &&
                         WithEpsilon.isGreaterEqual(upperAngle, lowNewEdgeAngle))
                    {
                        return true;
                    }
                }
                else // edges zero crossing but newEdge not
                {
                    // The edge wraps past zero, so newEdge misses it only when newEdge lies within
                    // the edge's low to upper gap.
                    if (WithEpsilon.isSmallerEqual(lowAngle, lowNewEdgeAngle) &&
                        WithEpsilon.isSmaller(lowAngle, upperNewEdgeAngle) &&
                        WithEpsilon.isGreater(upperAngle, lowNewEdgeAngle) &&
                        WithEpsilon.isGreaterEqual(upperAngle, upperNewEdgeAngle)
                        )
                    {
                        // no intersection
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else // newEdge zerocrossing
            {
                // newEdge wraps; a plain edge misses it only when lying within newEdge's gap, and
                // any wrapping edge overlaps.
                if (!edge._isZeroCrossing && 
                    WithEpsilon.isGreaterEqual(lowAngle , lowNewEdgeAngle) &&
                    WithEpsilon.isSmaller(lowAngle, upperNewEdgeAngle) &&
                    WithEpsilon.isGreater(upperAngle, lowNewEdgeAngle) &&
                    WithEpsilon.isSmallerEqual(upperAngle, upperNewEdgeAngle))
                {
                    // no intersection
                }
                else
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Finds the first and last edges whose angles overlap newEdge. The first loop walks
        /// backward from the list start to an edge that does not overlap. The second loop goes once
        /// around from there, so an overlapping run that wraps past index 0 is seen as one block.
        /// With no overlap, start is that edge and end the one before it.
        /// </summary>
        private void calcStartAndEndEdge(Edge2 newEdge,
                                        ref Edge2 startEdge,
                                        ref Edge2 endEdge)
        {

            // An empty list gives -1 here in both directions, and start and end stay null.
            Int32 ixFirst = setStartIxEdge(_saeControl._isClockwise ? 0 : _edgeList.Count - 1);

            while (ixFirst != -1)
            {
                if (!haveEdgesIntersectingAngles(newEdge, _edgeList[ixFirst]))
                {
                    break;
                }
                ixFirst = previousIxEdge(ixFirst, _saeControl._isClockwise, true);
            }

            // Every edge overlaps, so the walk wrapped back to its start; the list start is used
            // instead.
            if (ixFirst == -1)
            {
                ixFirst = _saeControl._isClockwise ? 0 : _edgeList.Count - 1;
            }

            startEdge = _edgeList.Count != 0 ? _edgeList[ixFirst] : null;
            endEdge = _edgeList.Count != 0 ? _edgeList[previousIxEdge(ixFirst, _saeControl._isClockwise, false)] : null;


            Int32 ixStart = -1;
            ixFirst = setStartIxEdge(ixFirst);
            while (ixFirst != -1)
            {
                Edge2 e = _edgeList[ixFirst];
                if (haveEdgesIntersectingAngles(newEdge, e))
                {
                    if (ixStart == -1)
                    {
                        ixStart = ixFirst;
                        startEdge = _edgeList[ixStart];
                    }
                    endEdge = _edgeList[ixFirst];
                }

                ixFirst = nextIxEdge(ixFirst, _saeControl._isClockwise, true);
            }
        }


        /// <summary>
        /// adjusts start to setIxStart, if exists on edgelist
        /// </summary>
        /// <param name="ixStart"></param>
        /// <returns></returns>
        private Int32 setStartIxEdge(Int32 ixStart)
        {
            if (ixStart >= _edgeList.Count)
            {
                return -1;
            }
            _ixStart = ixStart;
            return _ixStart;
        }


        /// <summary>
        /// returns next index for edgelist to shorten access  time, und solved beginning and beneath index problem
        /// </summary>
        /// <param name="ixEdge"></param>
        /// <returns></returns>
        Int32 nextIxEdge(Int32 ixEdge, Boolean isClockWise, Boolean withTest)
        {
            if (withTest)
            {
                return isClockWise == false ? previousIxEdgeTested(ixEdge) : nextIxEdgeTested(ixEdge);
            }
            else
            {
                return isClockWise == false ? previousIxEdgeUntested(ixEdge) : nextIxEdgeUntested(ixEdge);
            }
        }


        /// <summary>
        /// Steps forward with wrap-around and returns -1 on arriving back at _ixStart. Example with
        /// 4 edges and _ixStart 2: 2, 3, 0, 1, then -1. Out-of-range input yields 0.
        /// </summary>
        Int32 nextIxEdgeTested(Int32 ixEdge)
        {
            if (ixEdge < 0 || ixEdge >= _edgeList.Count)
            {
                return 0;
            }

            ixEdge++;
            if (ixEdge >= _edgeList.Count)
            {
                ixEdge = 0;
            }
            if (ixEdge == _ixStart)
            {
                _ixStart = -1;
                return _ixStart;
            }
            return ixEdge;
        }


        /// <summary>
        /// Same wrap as the tested form but never ends; out-of-range input such as -1 yields 0.
        /// </summary>
        Int32 nextIxEdgeUntested(Int32 ixEdge)
        {
            if (ixEdge < 0 || ixEdge >= _edgeList.Count)
            {
                return 0;
            }

            ixEdge++;
            if (ixEdge >= _edgeList.Count)
            {
                ixEdge = 0;
            }
          
            return ixEdge;
        }


        /// <summary>
        /// returns previous index for edgelist to shorten access  time, und solved beginning and beneath index problem
        /// </summary>
        /// <param name="ixEdge"></param>
        /// <returns></returns>
        Int32 previousIxEdge(Int32 ixEdge, Boolean isClockWise, Boolean withTest)
        {
            if (withTest)
            {
                return isClockWise == false ? nextIxEdgeTested(ixEdge) : previousIxEdgeTested(ixEdge);
            }
            else
            {
                return isClockWise == false ? nextIxEdgeUntested(ixEdge) : previousIxEdgeUntested(ixEdge);
            }
        }


        /// <summary>
        /// Backward mirror of nextIxEdgeTested; out-of-range input yields the last index.
        /// </summary>
        Int32 previousIxEdgeTested(Int32 ixEdge)
        {
            if (ixEdge < 0 || ixEdge >= _edgeList.Count)
            {
                return _edgeList.Count - 1;
            }

            ixEdge--;
            if (ixEdge < 0)
            {
                ixEdge = _edgeList.Count - 1;
            }
            if (ixEdge == _ixStart)
            {
                _ixStart = -1;
                return _ixStart;
            }
            return ixEdge;
        }


        /// <summary>
        /// Backward wrap without an end marker; -1 becomes the last index.
        /// </summary>
        Int32 previousIxEdgeUntested(Int32 ixEdge)
        {
            if (ixEdge < 0 || ixEdge >= _edgeList.Count)
            {
                return _edgeList.Count - 1;
            }

            ixEdge--;
            if (ixEdge < 0)
            {
                ixEdge = _edgeList.Count - 1;
            }
            return ixEdge;
        }


        /// <summary>
        /// Linear insertion before the first element for which isBigger holds, otherwise appended,
        /// so the list stays ordered by that comparison.
        /// </summary>
        private static void sortedInsertByAngle(Point newPoint, ref List<Point> list)
        {
            if (list.Count != 0)
            {
                for (Int32 i = 0; i < list.Count; i++)
                {
                    if (list[i].isBigger(newPoint))
                    {
                        list.Insert(i, newPoint);
                        return;
                    }
                }
            }
            list.Add(newPoint);
        }


        /// <summary>
        /// Orders points by distance from the list's first element, which stays first. Example: [A,
        /// B] with B 5 from A; a new C at 3 from A goes before B, giving [A, C, B].
        /// </summary>
        private static void sortedInsertByDistance(Point newPoint, ref List<Point> list)
        {
            if (list.Count != 0)
            {
                double gravityNewPointDist = list[0].distance(newPoint);
                for (Int32 i = 0; i < list.Count; i++)
                {
                    if (list[i].distance(list[0]) > gravityNewPointDist)
                    {
                        list.Insert(i, newPoint);
                        return;
                    }
                }
            }
            list.Add(newPoint);
        }


        /// <summary>
        /// Both endpoints must be in _pointList, or Find returns null and the decrement throws.
        /// </summary>
        private void edgeList_Remove(Edge2 e)
        {
            _pointList.Find((item) => { return item.Equals2D(e._p1); })._used--;
            _pointList.Find((item) => { return item.Equals2D(e._p2); })._used--;
            _edgeList.Remove(e);
        }

        /// <summary>
        /// Raises the use counts of both endpoints, so each stored point's _used tracks how many
        /// outline edges end at it, then inserts in angular order.
        /// </summary>
        private Int32 edgeList_sortedInsertByAngle(Edge2 newEdge)
        {
            _pointList.Find((item) => { return item.Equals2D(newEdge._p1); })._used++;
            _pointList.Find((item) => { return item.Equals2D(newEdge._p2); })._used++;

            return sortedInsertByAngle(newEdge, ref _edgeList);
        }


        /// <summary>
        /// Returns the index where the edge was placed.
        /// </summary>
        private Int32 sortedInsertByAngle(Edge2 newEdge, ref List<Edge2> list)
        {
            if (list.Count != 0)
            {
                for (Int32 i = 0; i < list.Count; i++)
                {
                    if (list[i].isBigger(newEdge))
                    {
                        list.Insert(i, newEdge);
                        return i;
                    }
                }
            }
            list.Add(newEdge);
            return list.Count - 1;
        }


        /// <summary>
        /// Releases the lists and counters; the Worker is left to the finalizer. A later
        /// calculation on this object would fail on the null lists.
        /// </summary>
        internal void Dispose()
        {
            _gravityCenter = null;

            _positiveXAxis = null;
            if (_triangleList != null)
            {
                _triangleList.Clear();
                _triangleList = null;
            }
            if (_edgeList != null)
            {
                _edgeList.Clear();
                _edgeList = null;
            }
            if (_pointList != null)
            {
                _pointList.Clear();
                _pointList = null;
            }

            _nbCounterLoopsAllRuns = null;
            _nbCounterLoopsLastRun = null;

            _nbCounterReallyTestedAllRuns = null;
            _nbCounterReallyTestedLastRun = null;
        }


        /// <summary>
        /// Range bounds for the current new edge: the edge before its start, the edge after its
        /// end, and its orientation.
        /// </summary>
        public class StartAndEndController
        {
            public Edge2 _preStartEdge;

            public Edge2 _postEndEdge;

            public bool _isClockwise;

            public StartAndEndController()
            {
            }
        }


        #region trace and profiling stuff

        /// <summary>
        /// Normal cuts with the new edge itself; Gravity cuts with the line from the centre to the
        /// new edge's end. It also picks counter slot 1 or 2.
        /// </summary>
        private enum Mode
        {
            Normal,
            Gravity
        }


        /// <summary>
        /// Turns stopwatch profiling on for each run and sends the collected timings to the trace
        /// output at the end.
        /// </summary>
        public static Boolean DoProfiling = true;


        #endregion // trace and profiling stuff

    }
}
