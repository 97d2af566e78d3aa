/*
 * Derives sway and load figures from a reading session's recorded points: path lengths, the mean
 * point, deviations from it, a left/right weight split, a score from the largest forward and
 * backward deviations, and an area computed in parallel by an AreaCalculator. The constructor
 * snapshots the points under a lock on the session and starts a Worker running DoWork at once;
 * DoWork loads game results from the database and starts the area calculation, whose completion
 * arrives in areaCallBack. Each part sets its flag under a shared lock, the second to finish
 * raises CalculationFinished, and the session's values are then freed. Results depending on the
 * calculation are only meaningful once IsReady is true.
 */
using System;
using System.Drawing;
using System.Linq;
using NormeZo.Games;
using Candyland;


namespace NormeZo
{
    class SessionStatistics : IDisposable
    {
        /// <summary>
        /// Copied from the session in the constructor and not refreshed afterwards.
        /// </summary>
        private bool _isHoldingOn;
        /// <summary>
        /// Point count taken at construction; it divides the per-point averages, so with no points
        /// they come out NaN.
        /// </summary>
        private int _nbValues;

        public ReadingSession Data
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays -1 unless the session is a game session with a matching database row.
        /// </summary>
        public int GamePoints
        {
            get;
            private set;
        }
        public string GameType
        {
            get;
            private set;
        }

        /// <summary>
        /// Set only for game sessions with a database row; a time missing from the stored XML is
        /// marked by changeTime(-1).
        /// </summary>
        public GameTime timeOnField
        {
            get;
            private set;
        }

        public GameTime timeOffField
        {
            get;
            private set;
        }
        /// <summary>
        /// Left as a fresh GameTime without changeTime when its XML element or the whole game data
        /// is missing.
        /// </summary>
        public GameTime totalTime
        {
            get;
            private set;
        }

        public bool ClientHoldingOn
        {
            get
            {
                return _isHoldingOn;
            }
        }

        public int NbPoints
        {
            get
            {
                return _nbValues;
            }
        }


        /// <summary>
        /// Sums of absolute per-step changes in X, in Y, and of Euclidean step lengths between
        /// consecutive points; a step from (0,0) to (3,4) adds 3, 4 and 5.
        /// </summary>
        public double TotalDistanceX
        {
            get;
            private set;
        }
        public double TotalDistanceY
        {
            get;
            private set;
        }
        public double TotalDistanceBoth
        {
            get;
            private set;
        }

        /// <summary>
        /// Running sums of the centered coordinates; divided by the point count they give
        /// BalancePointX and BalancePointY.
        /// </summary>
        private double SumDiffToZeroPointX
        {
            get;
            set;
        }
        private double SumDiffToZeroPointY
        {
            get;
            set;
        }
        /// <summary>
        /// Mean of the centered, Y-flipped points; with no points 0/0 gives NaN.
        /// </summary>
        public double BalancePointX
        {
            get;
            private set;
        }
        public double BalancePointY
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled by calcWeightLoad from BalancePointX and the client weight.
        /// </summary>
        public double WeightMeanLeft
        {
            get;
            private set;
        }
        public double WeightMeanRight
        {
            get;
            private set;
        }
        public double WeightMeanDiff
        {
            get;
            private set;
        }
        public double WeightMeanLeftPercent
        {
            get;
            private set;
        }
        public double WeightMeanRightPercent
        {
            get;
            private set;
        }
        public double WeightMeanDiffPercent
        {
            get;
            private set;
        }

        /// <summary>
        /// Divides by the number of points, not of steps: 3 points with a total X path of 10 give
        /// 10/3, about 3.33.
        /// </summary>
        public double DistPerPointX
        {
            get
            {
                return TotalDistanceX / NbPoints;
            }
        }
        public double DistPerPointY
        {
            get
            {
                return TotalDistanceY / NbPoints;
            }
        }
        public double DistPerPointBoth
        {
            get
            {
                return TotalDistanceBoth / NbPoints;
            }
        }



        public double ThumbleRiskFluctuationThreshold
        {
            get;
            set;
        }


        /// <summary>
        /// Largest absolute deviation from the balance point per axis and as Euclidean distance.
        /// </summary>
        public double MaxFluctX
        {
            get;
            private set;
        }
        public double MaxFluctY
        {
            get;
            private set;
        }
        /// <summary>
        /// Largest Y deviation among points above (Front) or below (Back) the balance point after
        /// the Y flip.
        /// </summary>
        public double MaxFluctFront
        {
            get;
            private set;
        }
        public double MaxFluctBack
        {
            get;
            private set;
        }
        public double MaxFluctBoth
        {
            get;
            private set;
        }
        /// <summary>
        /// Sums of absolute deviations from the balance point; the AvgFluct properties divide them
        /// by NbPoints.
        /// </summary>
        private double SumFluctX;
        private double SumFluctY;
        private double SumFluctBoth;

        public double AvgFluctX
        {
            get
            {
                return SumFluctX / NbPoints;
            }
        }
        public double AvgFluctY
        {
            get
            {
                return SumFluctY / NbPoints;
            }
        }
        public double AvgFluctBoth
        {
            get
            {
                return SumFluctBoth / NbPoints;
            }
        }

        /// <summary>
        /// Path length per second of session, scaled by 0.1: a path of 500 over 10 seconds gives 5.
        /// </summary>
        public double AvgVelocity
        {
            get
            {
                return TotalDistanceBoth / Data.Duration.TotalSeconds * 0.1; // Umrechnung auf mm/sec
            }
        }

        /// <summary>
        /// Raw area stored by areaCallBack; the getter scales it by 0.01, so 2500 reads as 25.
        /// </summary>
        private double _dataArea;
        public double DataArea
        {
            get
            {
                return _dataArea * 0.01; // Umrechnung auf cm^2
            }
            private set
            {
                _dataArea = value;
            }
        }

        private double _dataAreaWithOuterPointsEstimated;
        public double DataAreaWithOuterPointsEstimated
        {
            get
            {
                return _dataAreaWithOuterPointsEstimated * 0.01; // Umrechnung auf cm^2
            }
            private set
            {
                _dataAreaWithOuterPointsEstimated = value;
            }
        }

        private double _dataAreaWithAllPoints;
        public double DataAreaWithAllPoints
        {
            get
            {
                return _dataAreaWithAllPoints * 0.01; // Umrechnung auf cm^2
            }
            private set
            {
                _dataAreaWithAllPoints = value;
            }
        }

        /// <summary>
        /// Length of the longest single step between consecutive points.
        /// </summary>
        public double MaxDistBetween2Points
        {
            get;
            set;
        }
        public double NeuroComEquilibrium
        {
            get;
            set;
        }
        /// <summary>
        /// Raised from whichever part finishes second; a handler attached after that moment misses
        /// it, so check IsReady as well.
        /// </summary>
        public event EventHandler CalculationFinished;

        private bool _areaFinished;
        private bool _otherFinished;
        /// <summary>
        /// Runs DoWork; set to null by Dispose, after which CancelWork does nothing.
        /// </summary>
        private Worker _worker;
        /// <summary>
        /// Guards the two finish flags so setting one flag and reading both happen as one step.
        /// </summary>
        private readonly object _finishLock = new object();

        public bool IsReady
        {
            get
            {
                return _areaFinished && _otherFinished;
            }
        }


        /// <summary>
        /// Built over its own array copy of the points; disposed once the area is read and again in
        /// Dispose.
        /// </summary>
        private AreaCalculator _areaCalc;

        public SessionStatistics(ReadingSession session)
        {
            _areaFinished = false;
            _otherFinished = false;
            // Subscribed before any caller can subscribe, so freeing the session values runs ahead
            // of every outside handler.
            CalculationFinished += SessionStatistics_CalculationFinished;


            // Locking the session keeps the point count, the holding flag and the area input from
            // one consistent state, relative to other code that locks the same session.
            lock (session)
            {
                Data = session;
                // A session whose data could not be read has no values.
                var values = Data.Values ?? new System.Collections.Generic.List<PointF>();
                _nbValues = values.Count;
                _isHoldingOn = Data.ClientHoldingOnToSomething;
                _areaCalc = new AreaCalculator(values.ToArray());
            }

            // The worker starts inside the constructor, so the calculation may finish before the
            // caller attaches to CalculationFinished.
            _worker = new Worker(DoWork);
            _worker.Start();
        }

        void SessionStatistics_CalculationFinished(object sender, EventArgs e)
        {
            Data.FreeValues();
        }

        public void CancelWork()
        {
            if (_worker != null)
            {
                _worker.Cancel();
            }
        }

        /// <summary>
        /// Called on the area worker's updates; acts only once the worker reports finished, and
        /// copies the area before disposing the calculator that holds it.
        /// </summary>
        private void areaCallBack(Worker areaWorker, int workStepIncreaseAmount)
        {
            if (areaWorker.IsFinished)
            {
                DataArea = _areaCalc.Area;
                _areaCalc.Dispose();
                bool ready;
                lock (_finishLock)
                {
                    _areaFinished = true;
                    ready = IsReady;
                }
                if (ready && CalculationFinished != null)
                {
                    CalculationFinished(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// Converts an offset to degrees via the arcsine of offset over the fixed hypotenuse; an
        /// offset of half the hypotenuse gives 30 degrees and zero gives 0.
        /// </summary>
        public double calcAngle(double v)
        {
            double hypotenuse = 3200.000047683716;

            // Da hier ein rechtwinkliges Dreieck mit im Spiel ist, ist der Bogensinus = Verschiebung/Hypotenuse

            return Math.Asin(v / (hypotenuse)) / Math.PI * 180; // Umrechnung auf Grad
        }

        /// <summary>
        /// Builds its own array from the session points; PointF is a value type, so the in-place
        /// centering below changes neither the session list nor the calculator's array.
        /// </summary>
        private void DoWork()
        {

            //calculate gamePoints + Gametype + timeOnField + timeOffField + totalTime:
            PointF[] values = (Data.Values ?? new System.Collections.Generic.List<PointF>()).ToArray();
            // -1 marks that no game result was loaded.
            GamePoints = -1;
            // Only sessions whose type contains the game modifier query the game table, and only
            // the first matching row is used.
            if (Data.Type.Contains(Resource.S_TypeModifier_Game))
            {
                DBManager gm = new DBManager();
                gm.fillData("select * from BB_THERAPY_GAME where ASSOCIATED_SESSION_ID=" + Data.ID);
                if (gm.Data.Rows.Count > 0)
                {
                    GamePoints = (int)gm.Data.Rows[0]["POINTS"];
                    GameType = (string)gm.Data.Rows[0]["TYPE"];
                   
                    // An empty game-specific column leaves the on- and off-field times at -1 and
                    // the total at a fresh GameTime.
                    if (gm.Data.Rows[0]["GAMESPECIFICDATA"].ToString() != "")
                    {
                        timeOnField = new GameTime();
                        timeOffField = new GameTime();
                        totalTime = new GameTime();
                                
                        // The stored XML may hold OnFieldTime, OffFieldTime and TotalTime child
                        // elements with integer values; each missing one falls back on its own.
                        System.Xml.Linq.XElement xml = System.Xml.Linq.XElement.Parse(gm.Data.Rows[0]["GAMESPECIFICDATA"].ToString());

                        if (xml.Element("OnFieldTime") != null)
                        {
                            timeOnField.changeTime(Convert.ToInt32(xml.Element("OnFieldTime").Value));
                        }
                        else 
                        {
                            timeOnField = new GameTime();
                            timeOnField.changeTime(-1);
                        }
                        if (xml.Element("OffFieldTime") != null)
                        {
                            timeOffField.changeTime(Convert.ToInt32(xml.Element("OffFieldTime").Value)); 
                        }
                        else
                        {
                            timeOffField = new GameTime();
                            timeOffField.changeTime(-1);                        
                        }
                        if(xml.Element("TotalTime")!=null)
                        {
                            totalTime.changeTime(Convert.ToInt32(xml.Element("TotalTime").Value));                            
                        }
                        else
                        {
                            totalTime = new GameTime();                           
                        }
                    }
                    else
                    {
                        timeOnField = new GameTime();
                        timeOnField.changeTime(-1);
                        timeOffField = new GameTime();
                        timeOffField.changeTime(-1);
                        totalTime = new GameTime();
                    }
                }
                else
                {
                    Console.WriteLine("Sessiontype ist Game aber hat keinen Eintrag in der GamesTable");
                }
            }




            //Calculate DataArea
            _areaCalc.Worker.UpdateCallback = areaCallBack;
            // The callback is attached before the start so the finishing update reaches
            // areaCallBack; the area is computed alongside the loops below.
            _areaCalc.calcAreaAsync();

            // Moves the origin to the center of the session bounds and flips Y so up is positive:
            // with bounds 800x600, (500,100) becomes (100,200).
            for (int i = 0; i < values.Length; i++)
            {
                values[i].X -= Data.Bounds.Width / 2f;
                values[i].Y -= Data.Bounds.Height / 2f;
                values[i].Y *= -1;
            }

            TotalDistanceX = 0;
            TotalDistanceY = 0;
            TotalDistanceBoth = 0;

            SumDiffToZeroPointX = 0;
            SumDiffToZeroPointY = 0;
            MaxDistBetween2Points = 0;
            for (int i = 0; i < values.Length; i++)
            {
                double diffToZPointX = (values[i].X);
                double diffToZPointY = values[i].Y;

                SumDiffToZeroPointX += diffToZPointX;
                SumDiffToZeroPointY += diffToZPointY;

                // The first point has no predecessor, so steps begin at the second point.
                if (i != 0)
                {
                    double distX = Math.Abs(values[i - 1].X - values[i].X);
                    double distY = Math.Abs(values[i - 1].Y - values[i].Y);
                    TotalDistanceX += distX;
                    TotalDistanceY += distY;
                    double dist = Math.Sqrt(distX * distX + distY * distY);
                    TotalDistanceBoth += dist;

                    if(dist > MaxDistBetween2Points)
                    {
                        MaxDistBetween2Points = dist;
                    }

                }
            }
            // Divides by the point count; with no points this is 0/0 and gives NaN.
            BalancePointX = SumDiffToZeroPointX / (values.Length);
            BalancePointY = SumDiffToZeroPointY / (values.Length);
            // Must follow the balance point, which it reads.
            calcWeightLoad();

            SumFluctX = 0;
            SumFluctY = 0;
            SumFluctBoth = 0;
            
            MaxFluctX = 0;
            MaxFluctY = 0;
            MaxFluctBoth = 0;
            for (int i = 0; i < values.Length; i++)
            {
                                           
                // Deviations are measured from the balance point, so this loop needs BalancePointX
                // and BalancePointY from the loop above.
                double thisFluctX = Math.Abs(BalancePointX - (values[i].X)); // Schwankung pro einzelnem Punkt in X-Richtung
                double thisFluctY = Math.Abs(BalancePointY - values[i].Y);
                double thisFluctBoth = Math.Sqrt(Math.Pow(thisFluctX, 2) + Math.Pow(thisFluctY, 2));


                SumFluctX += thisFluctX;     //Summierung der Schwankungen in X-Richtung
                SumFluctY += thisFluctY;
                SumFluctBoth += thisFluctBoth;

                if (MaxFluctX < thisFluctX)
                    MaxFluctX = thisFluctX;
                if (MaxFluctY < thisFluctY)
                    MaxFluctY = thisFluctY;

                if (MaxFluctBoth < thisFluctBoth)
                    MaxFluctBoth = thisFluctBoth;

                // Strict comparisons put a point exactly at the balance height in neither front
                // nor back.
                if (BalancePointY < values[i].Y)
                {
                    if (MaxFluctFront < thisFluctY)
                        MaxFluctFront = thisFluctY;
                }

                if (BalancePointY > values[i].Y)
                {
                    if (MaxFluctBack < thisFluctY)
                        MaxFluctBack = thisFluctY;
                }

            }

            // Score from 0 to 100: the two angles are subtracted from 12.5 and scaled, so angles
            // summing to 2.5 give (12.5 - 2.5) / 12.5 * 100 = 80, and a sum of 12.5 or more gives
            // 0.
            NeuroComEquilibrium = Math.Max(0, (12.5 - (calcAngle(MaxFluctFront) + calcAngle(MaxFluctBack))) / 12.5) * 100;

            bool ready;
            lock (_finishLock)
            {
                _otherFinished = true;
                ready = IsReady;
            }
            // Whichever part finishes last raises the event; the flags are set and read under a
            // shared lock so exactly one part sees both done.
            if (ready && CalculationFinished != null)
            {
                CalculationFinished(this, new EventArgs());
                // Released here as well as in the handler the constructor subscribed.
                Data.FreeValues();
            }
        }


        /// <summary>
        /// Splits ClientWeight by BalancePointX: the right load is 0.48 times the X balance plus
        /// half the weight, clamped to 0..weight, and the left load is the rest. Weight 80 with X
        /// balance 10 gives right 44.8, left 35.2, difference 9.6, and percentages 44, 56 and 12.
        /// </summary>
        private void calcWeightLoad()
        {
            if (Data.ClientWeight != 0)
            {
                WeightMeanRight = Math.Min(Data.ClientWeight, Math.Max(0, 0.48 * BalancePointX + Data.ClientWeight / 2));                
            }
            else
            {
                WeightMeanRight = 0;
            }
            WeightMeanLeft = Data.ClientWeight - WeightMeanRight;
            WeightMeanDiff = Math.Abs(WeightMeanLeft - WeightMeanRight);

            // With zero weight the left percentage is 0, so the right becomes 100 and the
            // difference 100.
            WeightMeanLeftPercent =  Math.Round(Data.ClientWeight != 0 ? WeightMeanLeft / Data.ClientWeight * 100 : 0); // Umrechnung auf %
            WeightMeanRightPercent = 100 - WeightMeanLeftPercent;
            WeightMeanDiffPercent = Math.Abs(WeightMeanLeftPercent - WeightMeanRightPercent);
        }


        /// <summary>
        /// Nulls the worker so a later CancelWork does nothing; the area calculator may already
        /// have been disposed by areaCallBack.
        /// </summary>
        public void Dispose()
        {
            if (_worker != null)
            {
                _worker.Dispose();
                _worker = null;
            }
            Data.FreeValues();
            _areaCalc.Dispose();
        }
    }
}
