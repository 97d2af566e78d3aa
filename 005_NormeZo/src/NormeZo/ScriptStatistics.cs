/*
 * Computes per-session statistics for one ReadingScript on a Worker started by the constructor.
 * For four-step protocols it also derives PRS values, two Romberg area quotients and a tumble-risk
 * score from them. The PrsValue fields are built in field initializers, so
 * PrsValue.readPrsTableFromResource must have run before any instance is created. readReference
 * fills static thresholds shared by every instance, so it must run before DoWork reads them for
 * its values to apply. DoWork fills _sessionStatistics, sets _calculationFinished and raises
 * CalculationFinished; IsReady, getSession and the debug painter read the results. Dispose stops
 * the worker, waits for it and releases the session data.
 */
using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;

namespace NormeZo
{
    class ScriptStatistics : IDisposable 
    {
        public event EventHandler CalculationFinished;

        /// <summary>
        /// readReference overwrites _vMax and _vRef. _vRef holds 16 fluctuation thresholds, four
        /// per reference group, which DoWork indexes as session + 4 * group.
        /// </summary>
        static double _vMax = 30;
        static double[] _vRef = new double[16];
        /// <summary>
        /// Factor and offset pairs for the four logistic curves in calcSig21_1 to calcSig41_2. Each
        /// curve crosses 0.5 where value * factor equals offset, for example at 6 / 7 ≈ 0.86 for
        /// the 21_1 pair.
        /// </summary>
        static double _vTumbleRisc_21_1_Factor = 7;
        static double _vTumbleRisc_21_1_Offset = 6;
        static double _vTumbleRisc_21_2_Factor = 1.5;
        static double _vTumbleRisc_21_2_Offset = 8;
        static double _vTumbleRisc_41_1_Factor = 6.0;
        static double _vTumbleRisc_41_1_Offset = 13.0;
        static double _vTumbleRisc_41_2_Factor = 0.3;
        static double _vTumbleRisc_41_2_Offset = 7.0;
        /// <summary>
        /// Scales the sum of the four sigmoids, so that part of the score spans 0 to 4 * 4.75 = 19.
        /// </summary>
        static double _vTumbleRisc_All_Factor = 4.75;
        static double[] _vTumbleRisc_fluctBothThreshold = new double[4];

        public ReadingScript Script { get; protected set; }
        /// <summary>
        /// True only when the array exists, has one entry per script session, every entry is
        /// non-null and ready, and DoWork has set _calculationFinished after its last step.
        /// </summary>
        public bool IsReady 
        {
            get
            {
                if (_sessionStatistics == null) return false;
                if (_sessionStatistics.Length != Script.Sessions.Count) return false;
                for (int sessionIndex = 0; sessionIndex < _sessionStatistics.Length; sessionIndex++)
                {
                    if (_sessionStatistics[sessionIndex] == null || !_sessionStatistics[sessionIndex].IsReady) return false;
                }
                return _calculationFinished;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these exist before the worker
        /// starts. Each PrsValue constructor throws if the PRS table isn't loaded or lacks its key.
        /// </summary>
        public PrsValue PRS_RombergQuotient01 = new PrsValue("Romberg.1");
        public PrsValue PRS_RombergQuotient02 = new PrsValue("Romberg.2");
        /// <summary>
        /// One entry per step of the four-step protocol, indexed by session number 0 to 3.
        /// </summary>
        public PrsValue[] PRS_AvgFluctBoth = { new PrsValue("afluct1"), new PrsValue("afluct2"), new PrsValue("afluct3"), new PrsValue("afluct4") };
        public PrsValue[] PRS_AvgVelocity = { new PrsValue("avel1"), new PrsValue("avel2"), new PrsValue("avel3"), new PrsValue("avel4") };
        public PrsValue[] PRS_DataArea = { new PrsValue("ar1"), new PrsValue("ar2"), new PrsValue("ar3"), new PrsValue("ar4") };
        public PrsValue TumbleRisk = new PrsValue("tRisk"); 

        //------------------------------------------------------------------

        SessionStatistics[] _sessionStatistics = null;
        bool _calculationFinished = false;
        Worker _worker = null;

        public ScriptStatistics(ReadingScript script)
        {
            Script = script;
            _calculationFinished = false;
            // With this empty handler subscribed, the event always has at least one subscriber
            // when DoWork raises it.
            CalculationFinished += new EventHandler(ScriptStatistics_CalculationFinished);

            // The worker starts at once, so callers poll IsReady or wait for CalculationFinished
            // to see results.
            _worker = new Worker(new Worker.WorkFunc(DoWork));
            _worker.Start();
        }

        private void DoWork()
        {
            // The array gets its full length before any entry exists, so NbSessions can report the
            // full count while entries are still null.
            _sessionStatistics = new SessionStatistics[Script.Sessions.Count];
            for (int d = 0; d < Script.Sessions.Count; d++)
            {
                // Locking on the session object serializes this construction with any other code
                // that locks the same session.
                lock (Script.Sessions[d])
                {
                    _sessionStatistics[d] = new SessionStatistics(Script.Sessions[d]);
                }
                // Polls every 50 ms until this session's statistics are ready; sessions are
                // processed one after another.
                while (!_sessionStatistics[d].IsReady)
                {
                    System.Threading.Thread.Sleep(50);
                }
                if (Script.IsFourStepProtocol)
                {
                    int num = 0;
                    // For a name starting with "#MTS#" and ending in "#3", the digits after the
                    // last '#' give num = 2. A name without that prefix keeps num = 0, and a
                    // non-numeric suffix makes Convert.ToInt32 throw.
                    if (Script.RealName.StartsWith("#MTS#"))
                    {
                        num = Convert.ToInt32(Script.RealName.Substring(Script.RealName.LastIndexOf('#') + 1)) - 1;
                    }
                    if (num > 0)
                    {
                        // Example: num = 2 and session d = 1 select _vRef[9], the value read from
                        // reference line "10". With sessions 0 to 3, d + 4 * num stays below 16
                        // for num up to 3.
                        _sessionStatistics[d].ThumbleRiskFluctuationThreshold = _vRef[d + 4 * num];
                    }
                    else
                    {
                        // With num of 0 or below, for example a name ending in "#1" or one without
                        // the prefix, the threshold comes from the p95 column of that session's
                        // afluct row.
                        _sessionStatistics[d].ThumbleRiskFluctuationThreshold = PRS_AvgFluctBoth[d].getValueOfPercent("p95");
                    }
                    // Indexing the four-entry PRS arrays by d relies on the four-step protocol
                    // having at most four sessions.
                    PRS_AvgFluctBoth[d].Value = _sessionStatistics[d].AvgFluctBoth;
                    PRS_AvgVelocity[d].Value = _sessionStatistics[d].AvgVelocity;
                    PRS_DataArea[d].Value = _sessionStatistics[d].DataArea;
                }
            }
            if (Script.IsFourStepProtocol)
            {
                // A zero denominator leaves the quotient at its constructor default of -1.
                // Example: areas 200 and 300 give 300 / 200 = 1.5.
                if (_sessionStatistics[0].DataArea != 0)
                {
                    PRS_RombergQuotient01.Value = _sessionStatistics[1].DataArea / _sessionStatistics[0].DataArea;
                }
                if (_sessionStatistics[2].DataArea != 0)
                {
                    PRS_RombergQuotient02.Value = _sessionStatistics[3].DataArea / _sessionStatistics[2].DataArea;
                }
                // calcTumbleRisc reads sessions 0 to 3 and their ThumbleRiskFluctuationThreshold
                // values, which the loop above has just set.
                TumbleRisk.Value = calcTumbleRisc();
            }

            // Set only after every session and derived value is done, so IsReady can't become true
            // earlier.
            _calculationFinished = true;

            // The event is raised from DoWork, on whatever thread the Worker runs it.
            if (this.IsReady && CalculationFinished != null)
            {
                CalculationFinished(this, new EventArgs());
            }
        }

        void ScriptStatistics_CalculationFinished(object sender, EventArgs e)
        {

        }

        public void CancelWork()
        {
            _worker.Cancel();
        }

        //--------------------------------------------
        // calcul tumble risk part

        public static void readReference(string fileName)
        {
            // If the file is missing, nothing changes and the static defaults, zeros in _vRef,
            // stay in place.
            if (File.Exists(fileName))
            {
                string str;
                StreamReader srd = null;
                NumberFormatInfo nfi = new NumberFormatInfo();
                // Fixes '.' as the decimal separator whatever the current culture is.
                nfi.NumberDecimalSeparator = ".";
                try
                {
                    srd = new StreamReader(fileName);
                    while ((str = srd.ReadLine()) != null)
                    {
                        // Empty lines and lines starting with '#' are skipped; every other line is
                        // read as key=value.
                        if (str.Length != 0 && !str.StartsWith("#"))
                        {
                            try
                            {
                                // A line without '=' or with an unparsable number throws inside
                                // this try and is skipped, so one bad line doesn't stop the rest.
                                string[] valueDefinition = str.Split(new char[] { '=' });
                                // Example: "5=0.42" stores 0.42 in _vRef[4], and "Max=25" sets
                                // _vMax to 25. Unknown keys fall through the switch without
                                // effect.
                                switch (valueDefinition[0])
                                {
                                    case "Max":
                                        _vMax = Convert.ToDouble(valueDefinition[1], nfi);
                                        break;
                                    case "1":
                                    case "2":
                                    case "3":
                                    case "4":
                                    case "5":
                                    case "6":
                                    case "7":
                                    case "8":
                                    case "9":
                                    case "10":
                                    case "11":
                                    case "12":
                                    case "13":
                                    case "14":
                                    case "15":
                                    case "16":
                                        _vRef[Convert.ToInt32(valueDefinition[0]) - 1] = Convert.ToDouble(valueDefinition[1], nfi);
                                        break;
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                        }
                    }
                    return;
                }
                finally
                {
                    // Runs whether the loop ends normally or a read throws, so the reader is
                    // always closed.
                    if (srd != null)
                    {
                        srd.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Ratios and sigmoid outputs from the last calcTumbleRisc call, kept so
        /// paintTumbleRiscDebugInfo can plot them. All stay 0 until a four-step calculation has
        /// run.
        /// </summary>
        private double _F21 = 0;
        private double _F41 = 0;
        private double _sig21_1 = 0;
        private double _sig21_2 = 0;
        private double _sig41_1 = 0;
        private double _sig41_2 = 0;

        /// <summary>
        /// One minus the logistic of F21 * 7 - 6. It falls from near 1 to near 0 as F21 grows,
        /// passing 0.5 at F21 ≈ 0.86. Math.Pow(Math.E, x) equals e^x.
        /// </summary>
        private double calcSig21_1(double F21)
        {
            return (1.0 - 1.0 / (1.0 + Math.Pow(Math.E, (-1 * (F21 * _vTumbleRisc_21_1_Factor - _vTumbleRisc_21_1_Offset)))));
        }

        /// <summary>
        /// Logistic of F21 * 1.5 - 8, rising with F21 and passing 0.5 at F21 ≈ 5.33.
        /// </summary>
        private double calcSig21_2(double F21)
        {
            return (1.0 / (1.0 + Math.Pow(Math.E, (-1 * (F21 * _vTumbleRisc_21_2_Factor - _vTumbleRisc_21_2_Offset)))));
        }

        /// <summary>
        /// Falling curve like calcSig21_1, passing 0.5 at F41 = 13 / 6 ≈ 2.17.
        /// </summary>
        private double calcSig41_1(double F41)
        {
            return (1.0 - 1.0 / (1.0 + Math.Pow(Math.E, (-1 * (F41 * _vTumbleRisc_41_1_Factor - _vTumbleRisc_41_1_Offset)))));
        }

        /// <summary>
        /// Rising curve passing 0.5 at F41 = 7 / 0.3 ≈ 23.3.
        /// </summary>
        private double calcSig41_2(double F41)
        {
            return (1.0 / (1.0 + Math.Pow(Math.E, (-1 * (F41 * _vTumbleRisc_41_2_Factor - _vTumbleRisc_41_2_Offset)))));
        }

        /// <summary>
        /// General logistic of v * factor - offset. With factor 1 it is exactly 0.5 where v equals
        /// offset.
        /// </summary>
        private static double calcSigmoid(double v, double factor, double offset)
        {
            return 1.0 / (1.0 + Math.Pow(Math.E, (-1 * (v * factor - offset))));
        }

        private double calcTumbleRisc()
        {
            double tRisc = 0;
            // bTraceInfo gates every Trace.WriteLineIf in this method; while it is false, none of
            // them writes.
            bool bTraceInfo = false;

            // The application setting chooses between two scores. This branch is the extended one,
            // with fluctuation and holding-on terms and a 0 to 10 clamp; the else branch is the
            // plain sigmoid sum.
            if (NormeZo.Properties.Settings.Default.MW_CG_TumbleRisk2012)
            {
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : ScId:{1} ClName:{2} StartTime:{3}", DateTime.Now, Script.ID, Script.ClientName, Script.StartTime));

                double v1 = _sessionStatistics[0].DataArea;
                double v3 = _sessionStatistics[1].DataArea;
                double v5 = _sessionStatistics[2].DataArea;
                double v7 = _sessionStatistics[3].DataArea;
                double v9 = _sessionStatistics[3].AvgFluctBoth;
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : F1 {1}", DateTime.Now, v1));
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : F2 {1}", DateTime.Now, v3));
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : F3 {1}", DateTime.Now, v5));
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : F4 {1}", DateTime.Now, v7));
                // When the first area is zero, _F21 and _F41 keep whatever they held before, which
                // is 0 on an instance's first run.
                if (v1 != 0)
                {
                    _F21 = (v3 / v1);
                }
                if (v1 != 0)
                {
                    _F41 = (v7 / v1);
                }

                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : F21 {1}", DateTime.Now, _F21));
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : F41 {1}", DateTime.Now, _F41));


                _sig21_1 = calcSig21_1(_F21);
                _sig21_2 = calcSig21_2(_F21);
                _sig41_1 = calcSig41_1(_F41);
                _sig41_2 = calcSig41_2(_F41);

                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : S21_1 {1}", DateTime.Now, _sig21_1));
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : S21_2 {1}", DateTime.Now, _sig21_2));
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : S41_1 {1}", DateTime.Now, _sig41_1));
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : S41_2 {1}", DateTime.Now, _sig41_2));

                // Worked example: F21 = F41 = 1 gives sigmoids ≈ 0.269, 0.0015, 0.999 and 0.0012.
                // They sum to ≈ 1.271, and times 4.75 give ≈ 6.04.
                tRisc = _vTumbleRisc_All_Factor * (_sig21_1 + _sig21_2 + _sig41_1 + _sig41_2);
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : T1 {1}", DateTime.Now, tRisc));

                double v11 = 0;
                for (int k = 0; k < 4; k++)
                {
                    // Each session adds 2.5 * logistic(AvgFluctBoth - 0.9 * threshold). The term
                    // lies between 0 and 2.5 and is exactly 1.25 when the fluctuation equals 90 %
                    // of the threshold, so the four together stay below 10.
                    v11 += 2.5 * calcSigmoid(_sessionStatistics[k].AvgFluctBoth, 1, _sessionStatistics[k].ThumbleRiskFluctuationThreshold * 0.9);
                }
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : fV {1}", DateTime.Now, v11));

                tRisc += v11;
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : T2 {1}", DateTime.Now, tRisc));
                // Holding on to something adds a fixed amount per session that rises with the
                // session index: 1, 1.5, 2 and 2.5.
                if (_sessionStatistics[0].Data.ClientHoldingOnToSomething)
                {
                    tRisc += 1;
                }
                if (_sessionStatistics[1].Data.ClientHoldingOnToSomething)
                {
                    tRisc += 1.5;
                }
                if (_sessionStatistics[2].Data.ClientHoldingOnToSomething)
                {
                    tRisc += 2;
                }
                if (_sessionStatistics[3].Data.ClientHoldingOnToSomething)
                {
                    tRisc += 2.5;
                }
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : T3 {1}", DateTime.Now, tRisc));

                // Clamps to 0 to 10, and only in this branch. Example: 6.04 + 5 + 1 = 12.04
                // becomes 10.
                tRisc = Math.Min(10.0, tRisc);
                tRisc = Math.Max(0.0, tRisc);
                Trace.WriteLineIf(bTraceInfo, String.Format("{0} CTR : T4 {1}", DateTime.Now, tRisc));

                return tRisc;
            }
            else
            {
                double v13 = _sessionStatistics[0].DataArea;
                double v15 = _sessionStatistics[1].DataArea;
                double v17 = _sessionStatistics[2].DataArea;
                double v19 = _sessionStatistics[3].DataArea;
                // Unlike the branch above, these divisions run even when the first area is zero;
                // double division then gives Infinity or NaN instead of throwing.
                _F21 = (v15 / v13);
                _F41 = (v19 / v13);
                
                _sig21_1 = calcSig21_1(_F21);
                _sig21_2 = calcSig21_2(_F21);
                _sig41_1 = calcSig41_1(_F41);
                _sig41_2 = calcSig41_2(_F41);

                // Returns the unclamped sigmoid sum, between 0 and 19, with no fluctuation or
                // holding-on terms.
                tRisc = (double)_vTumbleRisc_All_Factor * (_sig21_1 + _sig21_2 + _sig41_1 + _sig41_2);
                
                return tRisc;
            }
        }

        /// <summary>
        /// Draws the four ratio curves and four fluctuation curves into the rectangle and marks the
        /// values from the last calcTumbleRisc call. It reads _sessionStatistics[0..3], so it needs
        /// a finished four-step calculation.
        /// </summary>
        public void paintTumbleRiscDebugInfo(System.Drawing.Graphics gr, System.Drawing.Rectangle paintRectIn, System.Drawing.Font font)
        {
            double min = 0.0;
            // The vertical axis maps input values 0 to 50 from the bottom edge to the top. A step
            // of 0.05 draws each ratio curve with 1000 segments.
            double max = 50.0;
            double step = 0.05;

            double f_Min = min;
            double f_Max = max;

            double f2_Min = min;
            double f2_Max = max;

            double log2_Min = min;
            double log2_Max = max;

            double log4_Min = min;
            double log4_Max = max;

            double fm = 0.0;
            double fr = 20.0;

            System.Drawing.Pen f2_X1YPen = System.Drawing.Pens.Red;
            System.Drawing.Brush f2_X1YBrush = System.Drawing.Brushes.Red;

            System.Drawing.Pen f2_XpYPen = System.Drawing.Pens.CornflowerBlue;
            System.Drawing.Brush f2_XpYBrush = System.Drawing.Brushes.CornflowerBlue;

            System.Drawing.Pen l4_Pen = System.Drawing.Pens.ForestGreen;
            System.Drawing.Brush l4Brush = System.Drawing.Brushes.ForestGreen;

            double vx = 0;
            // vx and vy map scaled risk contributions 0 to 10 onto the rectangle's width, so a
            // contribution of 5 lands at the horizontal centre.
            double vy = 10.0;
            System.Drawing.Rectangle paintRect = paintRectIn;
            // Shrinks the area by 10 pixels at top and bottom, leaving room for the markers pushed
            // 5 pixels beyond the edges below.
            paintRect.Inflate(0, -10);
            System.Drawing.Brush textBrush = System.Drawing.Brushes.Black;
            
            System.Drawing.PointF textSpot = new System.Drawing.PointF(paintRect.X, paintRect.Y);

            //---------------------

            double val_min = f_Min;
            double val_max = f_Max;

            // Each curve is plotted sideways: x is the scaled sigmoid value and y the input ratio.
            // Example: with a height of 400, ratio 25 sits 200 pixels above the bottom.
            int x1 = paintRect.X + (int)(((calcSig21_1(val_min) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
            int y1 = paintRect.Y + paintRect.Height - (int)(((0.0) - min) / (max - min) * paintRect.Height);
            for (double val = val_min; val < val_max; val += step)
            {
                int x2 = paintRect.X + (int)(((calcSig21_1(val) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                int y2 = paintRect.Y + paintRect.Height - (int)(((val) - min) / (max - min) * paintRect.Height);

                gr.DrawLine(f2_X1YPen, x1, y1, x2, y2);
                x1 = x2;
                y1 = y2;
            }

            val_min = f2_Min;
            val_max = f2_Max;

            x1 = paintRect.X + (int)(((calcSig21_2(val_min) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
            y1 = paintRect.Y + paintRect.Height - (int)(((0.0) - min) / (max - min) * paintRect.Height);
            for (double val = val_min; val < val_max; val += step)
            {
                int x2 = paintRect.X + (int)(((calcSig21_2(val) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                int y2 = paintRect.Y + paintRect.Height - (int)(((val) - min) / (max - min) * paintRect.Height);

                gr.DrawLine(f2_X1YPen, x1, y1, x2, y2);
                x1 = x2;
                y1 = y2;
            }

            val_min = log2_Min;
            val_max = log2_Max;

            x1 = paintRect.X + (int)(((calcSig41_1(val_min) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
            y1 = paintRect.Y + paintRect.Height - (int)(((0.0) - min) / (max - min) * paintRect.Height);
            for (double val = val_min; val < val_max; val += step)
            {
                int x2 = paintRect.X + (int)(((calcSig41_1(val) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                int y2 = paintRect.Y + paintRect.Height - (int)(((val) - min) / (max - min) * paintRect.Height);

                gr.DrawLine(f2_XpYPen, x1, y1, x2, y2);
                x1 = x2;
                y1 = y2;
            }

            val_min = log4_Min;
            val_max = log4_Max;

            x1 = paintRect.X + (int)(((calcSig41_2(val_min) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
            y1 = paintRect.Y + paintRect.Height - (int)(((0.0) - min) / (max - min) * paintRect.Height);
            for (double val = val_min; val < val_max; val += step)
            {
                int x2 = paintRect.X + (int)(((calcSig41_2(val) * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                int y2 = paintRect.Y + paintRect.Height - (int)(((val) - min) / (max - min) * paintRect.Height);

                gr.DrawLine(f2_XpYPen, x1, y1, x2, y2);
                x1 = x2;
                y1 = y2;
            }


            // The fluctuation curves cover inputs 0 to 20, and each gets a quarter of the width.
            // Each term is at most 2.5 on the 10-unit scale, so it fits its quarter.
            val_min = fm;
            val_max = fr;

            double xs = paintRect.X;
            double ws = paintRect.Width;
            double dd = 0;

            for (int ls = 0; ls < 4; ls++)
            {
                dd = 2.5 * calcSigmoid(val_min, 1, _sessionStatistics[ls].ThumbleRiskFluctuationThreshold * 0.9);
                x1 = (int)(xs) + (int)(((dd) - vx) / (vy - vx) * ws);
                y1 = paintRect.Y + paintRect.Height - (int)(((0.0) - min) / (max - min) * paintRect.Height);
                for (double val = val_min; val < val_max; val += step)
                {
                    dd = 2.5 * calcSigmoid(val, 1, _sessionStatistics[ls].ThumbleRiskFluctuationThreshold * 0.9);
                    int x2 = (int)(xs) + (int)(((dd) - vx) / (vy - vx) * ws);
                    int y2 = paintRect.Y + paintRect.Height - (int)(((val) - min) / (max - min) * paintRect.Height);

                    gr.DrawLine(l4_Pen, x1, y1, x2, y2);
                    x1 = x2;
                    y1 = y2;
                }
                // Integer division of the width by 4 sets the offset of each quarter.
                xs += paintRect.Width / 4;
            }

            // now write dots and debug info
            gr.DrawString(String.Format("               -> Freeze / Zappler"), font, textBrush, textSpot);
            textSpot.Y += font.Height;

            int radius = 3;

            // Only the larger of the two sigmoids for F21 is marked, at the height of _F21 itself.
            if (_sig21_1 > _sig21_2)
            {
                //f2_X1Y
                x1 = paintRect.X + (int)(((_sig21_1 * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                y1 = paintRect.Y + paintRect.Height - (int)(((_F21) - min) / (max - min) * paintRect.Height);
                // A marker whose value lies outside the vertical range is pinned 5 pixels outside
                // the rectangle instead of being drawn far away.
                if (y1 < paintRect.Y)
                {
                    y1 = paintRect.Y - 5;
                }
                else if (y1 > paintRect.Y + paintRect.Height)
                {
                    y1 = paintRect.Y + paintRect.Height + 5;
                }
                gr.FillEllipse(f2_X1YBrush, x1 - radius, y1 - radius, radius * 2, radius * 2);
            }
            else
            {
                //f2_X1Y
                x1 = paintRect.X + (int)(((_sig21_2 * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                y1 = paintRect.Y + paintRect.Height - (int)(((_F21) - min) / (max - min) * paintRect.Height);
                if (y1 < paintRect.Y)
                {
                    y1 = paintRect.Y - 5;
                }
                else if (y1 > paintRect.Y + paintRect.Height)
                {
                    y1 = paintRect.Y + paintRect.Height + 5;
                }
                gr.FillEllipse(f2_X1YBrush, x1 - radius, y1 - radius, radius * 2, radius * 2);
            }
            gr.DrawString(String.Format("2/1:{0:0.00} -> F:{1:0.00} / Z:{2:0.00}", _F21, _sig21_1 * _vTumbleRisc_All_Factor, _sig21_2 * _vTumbleRisc_All_Factor), font, f2_X1YBrush, textSpot);
            textSpot.Y += font.Height;

            // Same choice and pinning for F41, drawn with the second colour.
            if (_sig41_1 > _sig41_2)
            {
                x1 = paintRect.X + (int)(((_sig41_1 * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                y1 = paintRect.Y + paintRect.Height - (int)(((_F41) - min) / (max - min) * paintRect.Height);
                if (y1 < paintRect.Y)
                {
                    y1 = paintRect.Y - 5;
                }
                else if (y1 > paintRect.Y + paintRect.Height)
                {
                    y1 = paintRect.Y + paintRect.Height + 5;
                }
                gr.FillEllipse(f2_XpYBrush, x1 - radius, y1 - radius, radius * 2, radius * 2);
            }
            else
            {
                x1 = paintRect.X + (int)(((_sig41_2 * _vTumbleRisc_All_Factor) - vx) / (vy - vx) * paintRect.Width);
                y1 = paintRect.Y + paintRect.Height - (int)(((_F41) - min) / (max - min) * paintRect.Height);
                if (y1 < paintRect.Y)
                {
                    y1 = paintRect.Y - 5;
                }
                else if (y1 > paintRect.Y + paintRect.Height)
                {
                    y1 = paintRect.Y + paintRect.Height + 5;
                }
                gr.FillEllipse(f2_XpYBrush, x1 - radius, y1 - radius, radius * 2, radius * 2);
            }
            gr.DrawString(String.Format("4/1:{0:0.00} -> F:{1:0.00} / Z:{2:0.00}", _F41, _sig41_1 * _vTumbleRisc_All_Factor, _sig41_2 * _vTumbleRisc_All_Factor), font, f2_XpYBrush, textSpot);
            textSpot.Y += font.Height;


            val_min = fm;
            val_max = fr;

            xs = paintRect.X;
            ws = paintRect.Width;
            dd = 0;
            double grandTotal = 0;

            for (int ms = 0; ms < 4; ms++)
            {
                // Recomputes the same per-session fluctuation term that calcTumbleRisc adds, so
                // grandTotal matches its v11.
                dd = 2.5 * calcSigmoid(_sessionStatistics[ms].AvgFluctBoth, 1, _sessionStatistics[ms].ThumbleRiskFluctuationThreshold * 0.9);
                grandTotal += dd;
                x1 = (int)(xs) + (int)(((dd) - vx) / (vy - vx) * ws);
                y1 = paintRect.Y + paintRect.Height - (int)(((_sessionStatistics[ms].AvgFluctBoth) - min) / (max - min) * paintRect.Height);
                if (y1 < paintRect.Y)
                {
                    y1 = paintRect.Y - 5;
                }
                else if (y1 > paintRect.Y + paintRect.Height)
                {
                    y1 = paintRect.Y + paintRect.Height + 5;
                }
                gr.FillEllipse(l4Brush, x1 - radius, y1 - radius, radius * 2, radius * 2);

                // The text position advances before and after each line, leaving a blank line
                // between sessions.
                textSpot.Y += font.Height;
                gr.DrawString(String.Format("Fluct[{2}]:{0:0.00} -> {1:0.00}", _sessionStatistics[ms].AvgFluctBoth, dd, ms), font, l4Brush, textSpot);

                textSpot.Y += font.Height;

                xs += paintRect.Width / 4;
            }
            gr.DrawString(String.Format("Fluct[s]:     -> {0:0.00}", grandTotal), font, l4Brush, textSpot);

        }

        //---------------------------------
        public void Dispose()
        {
            // The worker is stopped first, and a run it is in finishes before the statistics it
            // uses are released. A worker stopped before its run has allocated none.
            if (_worker != null)
            {
                _worker.Dispose();
                // Polls every 50 ms until the worker no longer reports busy.
                while (_worker.IsBusy)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }

            // The null test sits in the loop condition, so nothing is released when DoWork never
            // allocated the array.
            for (int k = 0; _sessionStatistics != null && k < _sessionStatistics.Length; k++)
            {
                if (_sessionStatistics[k] != null)
                {
                    // Frees the session's value data before disposing the statistics object.
                    _sessionStatistics[k].Data.FreeValues();
                    _sessionStatistics[k].Dispose();
                }
            }
        }

        public SessionStatistics getSession(int ixSession)
        {
            // An index outside the array throws IndexOutOfRangeException, and a call before DoWork
            // allocates the array throws NullReferenceException. While the worker runs, entries
            // may still be null.
            return _sessionStatistics[ixSession];
        }

        public int NbSessions
        {
            get 
            {
                // Returns 0 until DoWork allocates the array.
                if (_sessionStatistics == null) return 0;
                return _sessionStatistics.Length;
            }
        }

    }
}
