/*
 * Computes statistics for a reading session on a background worker and shows them as a read-only
 * two-column table of labels and formatted values, which it can also print. OnHandleCreated starts
 * the worker. Worker_DoWork builds a SessionStatistics under a lock on the session and waits until
 * it is ready or cancelled. It then fills _dataTableContentList, copies those rows into a
 * DataGridView, and marshals addDGV to the UI thread, which attaches the grid and sets IsReady.
 * OnPaint draws a work status until IsReady is true, and printing measures and draws straight from
 * _dataTableContentList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

using NormeZo.Printing;
using NormeZo.Properties;

namespace NormeZo
{
    /// <summary>
    /// Each row in _dataTableContentList is a {label, value} pair. A {"", ""} pair is a spacer row:
    /// it appears as an empty grid row but is skipped when printing.
    /// </summary>
    class StatScreen_Data : StatScreen
    {
        /// <summary>
        /// The grid is created and filled on the worker thread, and only becomes a child control
        /// when addDGV runs on the UI thread.
        /// </summary>
        DataGridView _dgv;
        /// <summary>
        /// Built in Worker_DoWork. CancelWork is called on it when the worker is cancelled, and it
        /// is disposed together with the screen.
        /// </summary>
        SessionStatistics _sessionStat;
        /// <summary>
        /// Most values are strings. The time on/off field rows hold the field objects themselves,
        /// so printing shows whatever their ToString returns.
        /// </summary>
        List<object[]> _dataTableContentList;
        /// <summary>
        /// Space above and below each printed line and the inset of the separator lines. A printed
        /// row is fontHeight + 2 * _printMargin tall.
        /// </summary>
        float _printMargin = 1f;

        /// <summary>
        /// Надстройка для вывслисления статистики сессии измерений, работает как фоновый поток
        /// </summary>
        /// <param name="session">Данные измерения</param>
        public StatScreen_Data(ReadingSession session)
        {
            this.Session = session;
            this.Mode = StatsDisplayMode.Data;
            // Position is the integer base-2 logarithm of the mode value; for example, a mode
            // value of 8 would give position 3.
            this.Position = (int)Math.Log((double)this.Mode, 2);
            this.ResizeRedraw = true;
            // Starts empty, so CalculatePrintHeight returns 0 until the worker has filled the
            // list.
            this._dataTableContentList = new List<object[]>();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._dgv != null)
                    this._dgv.Dispose();
                if (this._sessionStat != null)
                    this._sessionStat.Dispose();
                if (this._dataTableContentList != null)
                {
                    // Clears and nulls the row list, so the print methods must not run after
                    // disposal.
                    this._dataTableContentList.Clear();
                    this._dataTableContentList = null;
                }

            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every row counts, spacer rows included, even though DoPrint skips spacers. The reserved
        /// height is therefore at least the drawn height. For example, 30 rows with a line height
        /// of 14 and a margin of 1 reserve 30 * 16 = 480.
        /// </summary>
        public override float CalculatePrintHeight(PrintEngine engine, Graphics gr)
        {
            // Measuring digits and capital letters gives a line height that covers tall glyphs.
            float height = gr.MeasureString("123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", engine.PrintFont).Height;
            return (float)(this._dataTableContentList.Count * (height + 2 * _printMargin));
        }

        public override void DoPrint(Graphics gr, Rectangle displayRectangle, PrintEngine engine)
        {
            #region -- Параметры --
            float pozY = displayRectangle.Top;
            float fontHeight = gr.MeasureString("123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", engine.PrintFont).Height;
            // With a font height of 14 and a margin of 1, each row is 16 tall.
            float rowHeight = _printMargin + fontHeight + _printMargin;
            #endregion -- Параметры --

            // A top rule is drawn first and another rule after each drawn row, so n printed rows
            // produce n + 1 lines.
            gr.DrawLine(Pens.LightGray, displayRectangle.Left + _printMargin, pozY, displayRectangle.Right - _printMargin, pozY);
            for (int i = 0; i < this._dataTableContentList.Count; i++)
            {
                string c1 = this._dataTableContentList[i][0].ToString();
                string c2 = this._dataTableContentList[i][1].ToString();
                // Spacer rows, where both cells are empty, are skipped without moving pozY, so no
                // gap is printed for them.
                if (c1 != "" || c2 != "")
                {
                    // Only the value is measured. The label is drawn flush left, and the value is
                    // placed flush right by subtracting its width from the right edge.
                    SizeF textSize = gr.MeasureString(c2, engine.PrintFont);
                    gr.DrawString(c1, engine.PrintFont, engine.PrintBrush, displayRectangle.Left, pozY + _printMargin);
                    gr.DrawString(c2, engine.PrintFont, engine.PrintBrush, displayRectangle.Right - textSize.Width, pozY + _printMargin);
                    pozY += rowHeight;
                    gr.DrawLine(Pens.LightGray, displayRectangle.Left + _printMargin, pozY, displayRectangle.Right - _printMargin, pozY);
                }
            }
        }

        public override void Worker_DoWork()
        {
            #region -- Статистика --
            // The statistics are constructed under a lock on the session, so this read does not
            // overlap other code that locks the same session.
            lock (Session)
            {
                _sessionStat = new SessionStatistics(this.Session);
            }
            this._dgv = new DataGridView();
            this._dgv.ReadOnly = true;
            this._dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader;
            this._dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this._dgv.AutoSize = true;
            this._dgv.AllowUserToAddRows = false;
            this._dgv.AllowUserToDeleteRows = false;
            this._dgv.AllowUserToOrderColumns = false;
            // The background matches the cell colour, so the area below the last row looks like
            // blank cells.
            this._dgv.BackgroundColor = this._dgv.DefaultCellStyle.BackColor;
            this._dgv.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._dgv.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this._dgv.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this._dgv.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this._dgv.ColumnHeadersVisible = false;
            this._dgv.Dock = DockStyle.Fill;
            this._dgv.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this._dgv.RowHeadersVisible = false;
            this._dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
            // This second assignment overrides the None set above, so the grid ends up with a
            // single-line border.
            this._dgv.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // Polls every 50 ms. On cancellation it stops the statistics and returns before any
            // rows exist, which leaves IsReady false.
            while (!this._sessionStat.IsReady)
            {
                if (this.Worker.CancelPending)
                {
                    this._sessionStat.CancelWork();
                    return;
                }
                Thread.Sleep(50);
            }

            #region -- Spalten definieren --
            this._dgv.Columns.Add("Eigenschaft", "Eigenschaft");
            this._dgv.Columns["Eigenschaft"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this._dgv.Columns["Eigenschaft"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            this._dgv.Columns.Add("Wert", "Wert");
            this._dgv.Columns["Wert"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this._dgv.Columns["Wert"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // The filler column takes the remaining width, so the label and value columns stay
            // sized to their content.
            this._dgv.Columns.Add("Filler", "");
            this._dgv.Columns["Filler"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this._dgv.Columns["Filler"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            this._dgv.AutoSize = true;
            #endregion -- Spalten definieren --

            // Replaces the list created in the constructor, so a print measured before this point
            // sees the old, empty list.
            this._dataTableContentList = new List<object[]>();
           
            #region -- Reihen befüllen --
            // A GamePoints value above -1 selects the game layout: type, points, duration and
            // points per second. Otherwise only the duration is shown. Duration shows only the
            // TimeSpan's Minutes and Seconds components, so 125 s becomes "02:05".
            if (_sessionStat.GamePoints > -1) // Für Leistungstest
            {
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_GameType + ":", _sessionStat.GameType.ToString() });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_GamePoints + ":", _sessionStat.GamePoints.ToString() });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_Duration + ":", String.Format("{0:D2}:{1:D2}", _sessionStat.Data.Duration.Minutes, _sessionStat.Data.Duration.Seconds) });

                // A zero duration shows "-" instead of dividing. For example, 300 points over 120
                // s gives 2.50.
                if (_sessionStat.Data.Duration.TotalSeconds != 0)
                    _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_PointsTimeRatio + ":", String.Format("{0:N2}", _sessionStat.GamePoints / (_sessionStat.Data.Duration.TotalSeconds)) });
                else
                    _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_PointsTimeRatio + ":", "-" });

            }
            else // Aufzeichnung
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_Duration + ":", String.Format("{0:D2}:{1:D2}", _sessionStat.Data.Duration.Minutes, _sessionStat.Data.Duration.Seconds) });

            // Both fields must be non-null and both MilliSeconds values must be at least 0 before
            // these four rows are added.
            if((_sessionStat.timeOffField != null) && (_sessionStat.timeOnField != null))
                    if((_sessionStat.timeOnField.MilliSeconds > -1) && (_sessionStat.timeOffField.MilliSeconds > -1)) // Time on-field, Time off-field
                    {
                        // changeFormat runs before the object is stored, and the grid and printout
                        // later display the object itself.
                        _sessionStat.timeOnField.changeFormat(false, true, true);
                        _dataTableContentList.Add(new object[] { Resource.S_GameSessionAddon1_TimeOnField_Text + ":", _sessionStat.timeOnField});
                        _sessionStat.timeOffField.changeFormat(false, true, true);
                        _dataTableContentList.Add(new object[] { Resource.S_GameSessionAddon1_TimeOffField_Text + ":", _sessionStat.timeOffField});
                        // The "0.0 %" format multiplies by 100: 30000 ms on field out of 120000 ms
                        // total gives 25.0 %.
                        _dataTableContentList.Add(new object[] { Resource.S_GameSessionAddon1_percentOnField_Text + ":", String.Format(@"{0:0.0 %} ", ((float)_sessionStat.timeOnField.MilliSeconds/(float)_sessionStat.totalTime.MilliSeconds))});
                        _dataTableContentList.Add(new object[] { Resource.S_GameSessionAddon1_percentOffField_Text + ":", String.Format(@"{0:0.0 %}", ((float)_sessionStat.timeOffField.MilliSeconds/(float)_sessionStat.totalTime.MilliSeconds))}); 
                    }

            _dataTableContentList.Add(new object[] { "", "" });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_NbPoints + ":", _sessionStat.NbPoints.ToString() });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_Sensitivity + ":", Session.Sensitivity.ToString("F1") });

            // N3 is used only for the Anglo unit system and only where fmt appears: per-point
            // distances and the centre. Totals, fluctuations and velocity stay at N2.
            string fmt = "N2";
            if (Program.UnitSystem == Program.UnitSystemType.Anglo) fmt = "N3";

            _dataTableContentList.Add(new object[] { "", "" });
            // The unit text is appended only when ShowUnits is set. Otherwise the value ends with
            // a trailing space.
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_Distance + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.TotalDistanceBoth), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_DistanceX + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.TotalDistanceX), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_DistanceY + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.TotalDistanceY), Program.ShowUnits ? Program.LengthUnit : "") });

            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_DistPerPointBoth + ":", String.Format("{0:" + fmt + "} {1}", Program.ConvertMillimeter(_sessionStat.DistPerPointBoth), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_DistPerPointX + ":", String.Format("{0:" + fmt + "} {1}", Program.ConvertMillimeter(_sessionStat.DistPerPointX), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_DistPerPointY + ":", String.Format("{0:" + fmt + "} {1}", Program.ConvertMillimeter(_sessionStat.DistPerPointY), Program.ShowUnits ? Program.LengthUnit : "") });

            // Velocity always shows its unit, whatever ShowUnits is set to.
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_Velocity + ":", String.Format("{0:N2} {1}", Program.ConvertCentimeterPerSec2InchPerSec(_sessionStat.AvgVelocity), Program.VelocityUnit) });

            _dataTableContentList.Add(new object[] { "", "" });
            // The centre row puts X and Y in one cell as "( x unit | y unit )". Its label is
            // looked up with Program.Culture rather than through a Resource property.
            _dataTableContentList.Add(new object[] { Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + ":", String.Format("( {0:" + fmt + "} {2} | {1:" + fmt + "} {3} )", Program.ConvertMillimeter(_sessionStat.BalancePointX), Program.ConvertMillimeter(_sessionStat.BalancePointY), Program.ShowUnits ? Program.LengthUnit : "", Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctBoth + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.AvgFluctBoth), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctX + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.AvgFluctX), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctY + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.AvgFluctY), Program.ShowUnits ? Program.LengthUnit : "") });

            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxBoth + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.MaxFluctBoth), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxX + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.MaxFluctX), Program.ShowUnits ? Program.LengthUnit : "") });
            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxY + ":", String.Format("{0:N2} {1}", Program.ConvertMillimeter(_sessionStat.MaxFluctY), Program.ShowUnits ? Program.LengthUnit : "") });

            _dataTableContentList.Add(new object[] { "", "" });

            // This degree block needs a full licence, the MW_ShowDegree setting and ShowUnits. It
            // repeats the centre and fluctuation values as angles computed by calcAngle.
            if (Program.License.IsFullLicense && Settings.Default.MW_ShowDegree && Program.ShowUnits)
            {
                _dataTableContentList.Add(new object[] { Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + ":", String.Format("( {0:N2} {2} | {1:N2} {3} )", _sessionStat.calcAngle(_sessionStat.BalancePointX), _sessionStat.calcAngle(_sessionStat.BalancePointY), "°", "°") });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctBoth + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.AvgFluctBoth), "°") });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctX + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.AvgFluctX), "°") });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctY + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.AvgFluctY), "°") });

                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxBoth + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.MaxFluctBoth), "°") });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxX + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.MaxFluctX), "°") });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxY + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.MaxFluctY), "°") });

                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxFront + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.MaxFluctFront), "°") });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_FluctMaxBack + ":", String.Format("{0:N2} {1}", _sessionStat.calcAngle(_sessionStat.MaxFluctBack), "°") });
                
                // N0 rounds to a whole number with group separators.
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_NeuroComEquilibrium + ":", String.Format("{0:N0}", _sessionStat.NeuroComEquilibrium) });

                _dataTableContentList.Add(new object[] { "", "" });
            }

            _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_Area + ":", String.Format("{0:N2} {1}", Program.ConvertSquareCentimeter2SquareInch(_sessionStat.DataArea), Program.AreaUnit) });
            // Weight rows appear only with a full licence. The area row above them is always
            // shown.
            if (Program.License.IsFullLicense)
            {
                _dataTableContentList.Add(new object[] { "", "" });
                // {0,3:N0} right-aligns the rounded number in a field at least three characters
                // wide.
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_WeightAll + ":", String.Format("{0,3:N0} {1}        ", Program.ConvertKilogramm(Session.ClientWeight), Program.WeightUnit) });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_WeightLeft + ":", String.Format("{0,3:N0} {1}, {2,3:N0}%", Program.ConvertKilogramm(_sessionStat.WeightMeanLeft), Program.WeightUnit, _sessionStat.WeightMeanLeftPercent) });
                _dataTableContentList.Add(new object[] { Resource.S_StatsDisplay_Data_WeightRight + ":", String.Format("{0,3:N0} {1}, {2,3:N0}%", Program.ConvertKilogramm(_sessionStat.WeightMeanRight), Program.WeightUnit, _sessionStat.WeightMeanRightPercent) });
                // The side label says left only when the left mean is strictly greater; equal
                // means show right.
                _dataTableContentList.Add(new object[] { Program.Resource.GetString("S_StatsDisplay_Data_WeightDiff", Program.Culture) + ":", String.Format("{2} {0,3:N0} {1}, {3,3:N0}%",
                                                                                                                Program.ConvertKilogramm(_sessionStat.WeightMeanDiff),
                                                                                                                Program.WeightUnit,
                                                                                                                (_sessionStat.WeightMeanLeft > _sessionStat.WeightMeanRight) ? Program.Resource.GetString("S_StatsDisplay_Data_Left", Program.Culture) : Program.Resource.GetString("S_StatsDisplay_Data_Right", Program.Culture),
                                                                                                                _sessionStat.WeightMeanDiffPercent) });
            }
            #endregion -- Reihen befüllen --



            // Rows are added while the grid is not yet attached to any form.
            foreach (object[] row in _dataTableContentList)
            {
                this._dgv.Rows.Add(row);
            }

            // A second cancellation check: returning here skips addDGV, so the grid is never shown
            // and IsReady stays false.
            if (Worker.CancelPending)
            {
                this._sessionStat.CancelWork();
                return;
            }

            #endregion -- Statistik --

            try
            {
                // Invoke runs addDGV on the UI thread and blocks until it finishes. Any exception
                // from the call is discarded.
                this.Invoke(new voidFunc(addDGV));
            }
            catch
            {

            }
        }

        /// <summary>
        /// IsReady and Session.FreeValues happen only if no cancellation is pending. The grid is
        /// attached and the control repainted either way.
        /// </summary>
        void addDGV()
        {
            this.Controls.Add(this._dgv);
            if (!Worker.CancelPending)
            {
                this.IsReady = true;
                this.Session.FreeValues();
            }
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // While a print is waiting on a busy worker, DoEvents keeps the UI thread pumping
            // messages. This lets the worker's Invoke of addDGV run, which sets IsReady and ends
            // the loop.
            while (IsPrinting && !IsReady && Worker.IsBusy)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }

            if (!this.IsReady)
            {
                e.Graphics.Clear(Color.White);
                DrawWorkStatus(e.Graphics, Font, 0, 0);
            }
            else
                base.OnPaint(e);
        }

        /// <summary>
        /// The worker starts only once a handle exists, because Invoke needs the handle. The
        /// inherited context menu is removed first.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ContextMenuStrip = null;
            StartWorkerThread();
        }

        /// <summary>
        /// Signature used to marshal addDGV through Invoke.
        /// </summary>
        private delegate void voidFunc();
    }
}
