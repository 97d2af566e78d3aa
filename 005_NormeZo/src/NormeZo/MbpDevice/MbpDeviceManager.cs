/*
 * Turns positional samples into NewData events along one of two paths. Board samples reach
 * _mbpComDevice_DataRecieved, where zero readings are dropped and the rest are corrected, mirrored
 * and shifted by Origin; in mouse mode, _timerReading_Elapsed sends cursor positions instead. Both
 * paths apply DataFilter when one is set and raise NewData with the raw and filtered points.
 * Origin calibration subscribes calibOrigin to that event, averages the raw samples, then
 * unsubscribes and saves the result to settings. UseMouseMode switches between the timer and a
 * device connection, and normalizePoint and DeNormalizePoint convert points to and from
 * zoom-independent fractions of a rectangle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

namespace NormeZo.MbpDevice
{
    /// <summary>
    /// Base for board input. Samples come from the board's manager when a board is connected,
    /// otherwise from a timer that reads the cursor; subclasses supply pointRecalculation for
    /// device-specific correction and the hooks that connect to their device.
    /// </summary>
    public abstract class MbpDeviceManager : IDisposable
    {
        private int _version = 3;

        // Board coordinates span the full unsigned 16-bit range, 0 to 65535, with this centre.
        public const float MbpDeviceMiddleValue = 32767.5f;
        public const int MbpDeviceMaxValue = 65535;

        /// <summary>
        /// Cursor sampling clock for mouse mode; System.Timers.Timer raises Elapsed on a
        /// thread-pool thread, so NewData handlers fed from it run off the UI thread.
        /// </summary>
        public System.Timers.Timer _timerReading;
        /// <summary>
        /// Timer period in milliseconds; change it through Interval so that the running timer picks
        /// up the new value.
        /// </summary>
        public double _interval;

        public PointF _humanOrigin;
        public Rectangle _humanBounds;

        /// <summary>
        /// Written only through setUseMouseMode, which also switches between the timer and the
        /// device connection.
        /// </summary>
        private bool _useMouseMode;
        public bool _mirrorX;
        public bool _mirrorY;

        /// <summary>
        /// Two sample queues, each guarded by its own lock object below; readers take samples from
        /// the front (First).
        /// </summary>
        private LinkedList<PointF> _dataBuffer;
        private LinkedList<PointF> _filteredDataBuffer;
        private object _bufferAccessLocker = new object();
        private object _filteredBufferAccessLocker = new object();
        /// <summary>
        /// One limit shared by both queues, written under each lock in setBufferLength.
        /// </summary>
        private int _bufferLength;

        public bool _useThread;

        // System calibration
        public const float SysCalMean = 10.737353f;
        private DateTime _sysCalDate;

        // CountErrorsOfReceivedData
        private int ErrorCounter;

        /// <summary>
        /// Sample index; only the cursor timer path advances it, and the board path passes it on
        /// unchanged.
        /// </summary>
        private int _dataCounter;

        public bool _calibMsgShowing = false;

        public abstract bool IsDevicePresent { get; }

        /// <summary>
        /// Defaults for managers that set none of their own: a stopped cursor timer, the origin in
        /// the board centre and the board's full range as bounds.
        /// </summary>
        protected MbpDeviceManager()
        {
            // Starts at 5 ms; the timer is created stopped and runs only once mouse mode is
            // switched on.
            _interval = 5.0;
            _timerReading = new System.Timers.Timer(_interval);
            _timerReading.Elapsed += _timerReading_Elapsed;
            // A centre origin means board samples are shifted by zero until calibration or a
            // caller sets another origin.
            Origin = new PointF(MbpDeviceMiddleValue, MbpDeviceMiddleValue);
            HardwareBounds = new Rectangle(0, 0, MbpDeviceMaxValue, MbpDeviceMaxValue);
        }

        public int Version
        {
            get { return _version; }
        }

        public delegate void NewDataEventHandler(object sender, NewDataEventArgs args);

        public event NewDataEventHandler NewData;

        public delegate void CalibratingEventHandler(object sender, CalibratingEventArgs args);

        public event CalibratingEventHandler Calibrating;

        public double Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                _timerReading.Interval = _interval;
            }
        }

        public DataFilters DataFilter { get; set; }

        public PointF Origin { get; set; }
        public bool IsCalibrated { get; private set; }

        public string DeviceID { get; set; }

        public bool IsOriginCalibrated { get; set; }

        public PointF HumanOrigin
        {
            get { return _humanOrigin; }
        }

        public Rectangle HardwareBounds { get; set; }

        /// <summary>
        /// Each edge is scaled to a tenth and truncated toward zero, so the default width of 65535
        /// gives 6553.
        /// </summary>
        public Rectangle NiceHardwareBounds
        {
            get
            {
                return new Rectangle((int) (HardwareBounds.X*.1f), (int) (HardwareBounds.Y*.1f),
                                     (int) (HardwareBounds.Width*.1f), (int) (HardwareBounds.Height*.1f));
            }
        }

        public Rectangle HumanBounds
        {
            get { return _humanBounds; }
        }

        public bool UseMouseMode
        {
            get { return _useMouseMode; }
            set { setUseMouseMode(value); }
        }

        public bool DoMirrorXAxis
        {
            get { return _mirrorX; }
            set
            {
                _mirrorX = value;

                // Saved on every assignment, so the choice persists across runs; DoMirrorYAxis
                // does the same for Y.
                Properties.Settings.Default.DMMirrorX = _mirrorX;
                Properties.Settings.Default.Save();
            }
        }

        public bool DoMirrorYAxis
        {
            get { return _mirrorY; }
            set
            {
                _mirrorY = value;

                Properties.Settings.Default.DMMirrorY = _mirrorY;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Peeks at the front sample without removing it; an empty queue gives a (NaN, NaN) point,
        /// which callers must test with float.IsNaN because NaN never equals itself.
        /// </summary>
        public PointF GetCurrentValueInBuffer()
        {
            lock (_bufferAccessLocker)
            {
                if (_dataBuffer.Count > 0)
                    return _dataBuffer.First.Value;
                return new PointF(Single.NaN, Single.NaN);
            }
        }

        public PointF GetCurrentFilteredValueInBuffer()
        {
            lock (_filteredBufferAccessLocker)
            {
                if (_filteredDataBuffer.Count > 0)
                    return _filteredDataBuffer.First.Value;
                return new PointF(Single.NaN, Single.NaN);
            }
        }

        /// <summary>
        /// Copies and clears under one lock, so no sample added by another thread can fall between
        /// the copy and the clear; returns an empty array when nothing is queued.
        /// </summary>
        public PointF[] GetAllValuesInBuffer()
        {
            PointF[] values = null;

            lock (_bufferAccessLocker)
            {
                values = new PointF[_dataBuffer.Count];

                int i = 0;
                foreach (PointF value in _dataBuffer)
                    values[i++] = value;

                _dataBuffer.Clear();
            }
            return values;
        }

        public PointF[] GetAllFilteredValuesInBuffer()
        {
            PointF[] values = null;

            lock (_filteredBufferAccessLocker)
            {
                values = new PointF[_filteredDataBuffer.Count];

                int i = 0;
                foreach (PointF value in _filteredDataBuffer)
                    values[i++] = value;

                _filteredDataBuffer.Clear();
            }
            return values;
        }

        /// <summary>
        /// Removes up to nbOfValues samples from the front, in order; a shorter queue yields a
        /// shorter array, and a negative count makes the array allocation throw.
        /// </summary>
        public PointF[] GetFilteredValuesInBuffer(int nbOfValues)
        {
            PointF[] values = null;

            lock (_filteredBufferAccessLocker)
            {
                int nb = Math.Min(_filteredDataBuffer.Count, nbOfValues);
                values = new PointF[nb];

                for (int i = 0; i < nb; i++)
                {
                    values[i] = _filteredDataBuffer.First.Value;
                    _filteredDataBuffer.RemoveFirst();
                }
            }
            return values;
        }

        /// <summary>
        /// Same as GetFilteredValuesInBuffer, but works on the raw queue and its lock.
        /// </summary>
        public PointF[] GetValuesInBuffer(int nbOfValues)
        {
            PointF[] values = null;

            lock (_bufferAccessLocker)
            {
                int nb = Math.Min(_dataBuffer.Count, nbOfValues);
                values = new PointF[nb];

                for (int i = 0; i < nb; i++)
                {
                    values[i] = _dataBuffer.First.Value;
                    _dataBuffer.RemoveFirst();
                }
            }
            return values;
        }

        public int GetNumberOfFilteredValuesInBuffer()
        {
            lock (_filteredBufferAccessLocker)
            {
                return _filteredDataBuffer.Count;
            }
        }

        public int GetNumberOfValuesInBuffer()
        {
            lock (_bufferAccessLocker)
            {
                return _dataBuffer.Count;
            }
        }

        /// <summary>
        /// Trims both queues from the front until they fit; the two locks are taken one after the
        /// other and never together, so a reader of one queue is not held up by the other.
        /// </summary>
        private void setBufferLength(int newBufferLength)
        {
            lock (_bufferAccessLocker)
            {
                _bufferLength = newBufferLength;
                while ( _dataBuffer.Count > _bufferLength)
                    _dataBuffer.RemoveFirst();
            }
            lock (_filteredBufferAccessLocker)
            {
                _bufferLength = newBufferLength;
                while (_filteredDataBuffer.Count > _bufferLength)
                    _filteredDataBuffer.RemoveFirst();
            }
        }

        public delegate void DataTimeOutEventHandler(object sender, EventArgs args);

        public event DataTimeOutEventHandler DataTimeOut;

        protected virtual void OnDataTimeOut(EventArgs e)
        {
            if (DataTimeOut != null)
                DataTimeOut(this, e);
        }

        /// <summary>
        /// Message pump hook; returns true only when the application has been told to exit and the
        /// caller should stop processing. Managers whose driver talks by window messages override it.
        /// </summary>
        public virtual bool WndProc(ref Message m)
        {
            return false;
        }

        protected virtual void OnDeviceArrived(EventArgs e)
        {
            if (DeviceArrived != null)
                DeviceArrived(this, e);
        }

        protected virtual void OnDeviceRemoved(EventArgs e)
        {

            if (DeviceRemoved != null)
            {
                DeviceRemoved(this, e);
            }


        }




        /// <summary>
        /// Entering mouse mode drops the board connection and makes the primary screen the
        /// coordinate range, matching the pixel positions the timer reads; leaving mouse mode stops
        /// the timer and reconnects.
        /// </summary>
        private void setUseMouseMode(bool value)
        {
            // Must be stored before ConnectToMbpDevice runs, because it refuses to connect while
            // this flag is still true.
            _useMouseMode = value;
            if (_useMouseMode)
            {
                // revert changes
                disconnectMbpDeviceInternal();

                HardwareBounds = Screen.PrimaryScreen.Bounds;

                _timerReading.Start();
            }
            else
            {
                _timerReading.Stop();

                ConnectToMbpDevice();
            }
        }

        public void SomeDeviceRemoved()
        {
        }

        public delegate void DeviceRemovedEventHandler(object sender, EventArgs args);
        public event DeviceRemovedEventHandler DeviceRemoved;

        public delegate void DeviceArrivedEventHandler(object sender, EventArgs args);

        public event DeviceArrivedEventHandler DeviceArrived;

        /// <summary>
        /// Never connects while in mouse mode; connectMbpDeviceInternal refuses a second device.
        /// </summary>
        protected bool ConnectToMbpDevice()
        {
            // This guard keeps a board connection from running alongside the cursor timer.
            if (_useMouseMode)
                return false;

            if (connectMbpDeviceInternal())
            {
                // Restores the full board range that mouse mode replaced with the screen bounds.
                HardwareBounds = new Rectangle(0, 0, 65535, 65535);

                Trace.WriteLine("Das EvdeTia Pro-Board ist angeschlossen!");
                // The notification and DeviceArrived fire only once the main window is loaded; a
                // connection made earlier succeeds silently.
                if (Program.MainWnd.IsLoaded)
                {
                    NotifyForm.Show(Resource.S_DeviceManager_Connected);
                    DeviceArrived(this, EventArgs.Empty);
                }


                return true;
            }
            Trace.WriteLine("Das EvdeTia Pro-Board ist NICHT angeschlossen!");
            return false;
        }

        private float[] _sysCalList = new float[10];

        /// <summary>
        /// Averages entries 2 through 9 (eight values, so svList needs at least ten), divides by
        /// SysCalMean, then shrinks the deviation from 1 by a factor of 0.274. Example: a mean
        /// equal to SysCalMean gives 1, and a mean 10 percent above it gives 1 + 0.1 * 0.274 =
        /// 1.0274.
        /// </summary>
        public static float calcSysCal(float[] svList)
        {
            float cm = 0.0f;
            for (int n = 2; n < 10; n++)
            {
                cm += svList[n];
            }
            cm /= 8;
            cm /= SysCalMean;
            cm = ((cm - 1) * 0.274f) + 1;

            return cm;
        }

        public float[] SysCalList
        {
            get { return _sysCalList; }
        }

        private float _sysCal = SysCalMean;

        /// <summary>
        /// Gives 1 regardless of _sysCal, so a caller that passes SysCal to normalizePoint gets no
        /// scaling.
        /// </summary>
        public float SysCal
        {
            get { return 1.0f; }
        }

        /// <summary>
        /// Loads the calibration date and the ten-value list for DeviceID from the database, then
        /// derives _sysCal; any exception is swallowed and leaves the earlier values in place.
        /// </summary>
        private void InitSysCal()
        {
            try
            {
              long deviceId;
              // A DeviceID that is null or not a whole number ends here, with nothing loaded and
              // no message shown.
              if (!long.TryParse(DeviceID, out deviceId))
                return;
              DBManager data = DBManager.getSystemCalibration(new string[] { "calibrationdate" },"DEVICEID = " + deviceId);
              // Exactly one row is expected; zero or several rows show a message and stop before
              // the values are read.
              if (data.Data.Rows.Count == 1)
              {
                String strDate = data.Data.Rows[0][0].ToString();
                _sysCalDate = DateTime.Parse(strDate);
              }
              else
              {
                MessageBox.Show("Die Geräte-ID wurde nicht in der Datenbank gefunden. Setzen Sie sich mit dem NormeFen-Support in Verbindung", "");
                return;
              }
              _sysCalList = DBManager.getSystemCalibrationValues(DeviceID);
              _sysCal = calcSysCal(_sysCalList);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// On success, DeviceRemoved is raised before the notification is shown, and both happen
        /// only when the main window is loaded.
        /// </summary>
        protected bool DisconnectFromMbpDevice()
        {
            if (disconnectMbpDeviceInternal())
            {
                Trace.WriteLine("Die Verbindung zum MBP-Board wurde getrennt!");
                if (Program.MainWnd.IsLoaded)
                {

                   DeviceRemoved(this, EventArgs.Empty);
                    NotifyForm.Show(Resource.S_DeviceManager_Disconnected);
                }
                return true;
            }
            Trace.WriteLine("Die Verbindung zum MBP-Board wurde NICHT getrennt!");
            return false;
        }

        /// <summary>
        /// Board sample handler; the steps run as rejection, subclass correction, mirroring, origin
        /// shift, then filtering, so mirroring acts on corrected values and the origin is
        /// subtracted after the flip.
        /// </summary>
        public void _mbpComDevice_DataRecieved(object sender, DataRecievedEventArgs args)
        {
            // A zero on either axis counts as a transmission error; the sample is dropped, and
            // ErrorCounter counts such samples in a row.
            if (args.X == 0 || args.Y == 0)
            {
                Trace.WriteLine(string.Format("{0} : Received Data with Error x:{1} y:{2}", DateTime.Now, args.X,args.Y));
                ErrorCounter++;
                return;
            }
            // A good sample resets the run of errors.
            ErrorCounter = 0;


            PointF pt = new PointF(args.X, args.Y);

            pt = pointRecalculation(pt);

            // Mirrors against HardwareBounds; for example, a width of 65535 turns X = 1000 into
            // 64535.
            if (this.DoMirrorXAxis == true)
                pt.X = this.HardwareBounds.Width - pt.X;

            if (this.DoMirrorYAxis == true)
                pt.Y = this.HardwareBounds.Height - pt.Y;

            // Moves the calibrated origin to the board centre: with Origin.X = 33000, a reading of
            // 33000 becomes 33000 - (33000 - 32767.5) = 32767.5.
            pt.X -= (Origin.X - 32767.5f);
            pt.Y -= (Origin.Y - 32767.5f);

            // Without a filter, the raw point doubles as the filtered one and FilteredDataPresent
            // is false.
            PointF filteredData = DataFilter == null ? pt : DataFilter.ProcessData(pt);

            if (NewData != null)
                NewData(this, new NewDataEventArgs(_dataCounter, pt, filteredData, DataFilter != null));
        }

        /// <summary>
        /// Maps 0 to -90, the centre 32767.5 to -45, and 65535 to 0.
        /// </summary>
        private static double calcAngle(double v)
        {
            return v/32767.5/2*90 - 90;
        }

        private void _mbpDevice_OnDeviceRemoved(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cursor sample handler for mouse mode; with no NewData subscribers it returns before
        /// reading the cursor or counting.
        /// </summary>
        public void _timerReading_Elapsed(object sender, ElapsedEventArgs args)
        {
            if (NewData == null)
                return;
            Point pt = getFakeData();
            _dataCounter++;
            PointF filteredData = DataFilter == null ? pt : DataFilter.ProcessData(pt);

            // Indices are offset by 5000 here, so the first cursor sample carries 5001.
            NewData(this, new NewDataEventArgs(_dataCounter + 5000, pt, filteredData, DataFilter != null));
        }

        /// <summary>
        /// Reads the cursor in screen pixels; the integer Point widens to PointF where the result
        /// is used.
        /// </summary>
        private Point getFakeData()
        {
            var pt = new Point();
            pt.X = Cursor.Position.X;
            pt.Y = Cursor.Position.Y;
            return pt;
        }

        /// <summary>
        /// Resets Origin to the centre so that the offset in _mbpComDevice_DataRecieved is zero and
        /// the averaged samples are uncorrected readings. _calibrating is set before calibOrigin
        /// subscribes, so the first sample after this call is counted.
        /// </summary>
        public void startCalibrate()
        {
            Program.MainWnd?.notifyCalibrationState(CalibrationState.Origin);
            Origin = new PointF(32767.5f, 32767.5f);
            IsOriginCalibrated = false;
            tmpData = new PointF(0, 0);
            _nbStepData = 0;
            _calibrating = true;

            NewData += calibOrigin;
        }

        private bool _doDismissCalibrationSamples;

        public void startCalibrate(bool doDismissCalibrationSamples)
        {
            // Stored before the shared start so that calibOrigin sees the flag when it finishes.
            _doDismissCalibrationSamples = doDismissCalibrationSamples;

            startCalibrate();
        }

        /// <summary>
        /// Number of samples the average must exceed before calibration finishes.
        /// </summary>
        private const int MaxStepData = 600;
        private int _nbStepData;
        private bool _calibrating;
        private PointF tmpData;
        private object calibLocker = new object();

        public bool IsCalibrating
        {
            get { return _calibrating; }
        }

        /// <summary>
        /// Reads 0 at the start and 50 after 300 samples.
        /// </summary>
        public float CalibrationPercentage
        {
            get { return 100f * _nbStepData / MaxStepData; }
        }


        /// <summary>
        /// Runs under calibLocker because NewData can arrive on several timer threads at once; once
        /// calibration finishes, events already in flight return at the _calibrating check.
        /// </summary>
        protected void calibOrigin(object sender, NewDataEventArgs args)
        {
            lock (calibLocker)
            {

                if (!_calibrating)
                    return;

                tmpData.X += args.Data.X;
                tmpData.Y += args.Data.Y;


                // The post-increment compares the old count: samples 1 to 600 see 0 to 599 and
                // continue, while the 601st sees 600, so both the sum and the divisor cover 601
                // samples.
                if (_nbStepData++ >= MaxStepData)
                {
                    Origin = new PointF(tmpData.X/_nbStepData, tmpData.Y/_nbStepData);

                    // Unsubscribing inside the handler is allowed; the event currently being
                    // raised still completes with its existing handler list.
                    NewData -= calibOrigin;

                    _calibrating = false;

                    // Optionally empties both queues so that samples queued during calibration do
                    // not reach readers.
                    if (_doDismissCalibrationSamples)
                    {
                        lock (_filteredBufferAccessLocker)
                        {
                            _filteredDataBuffer.Clear();
                        }
                        lock (_bufferAccessLocker)
                        {
                            _dataBuffer.Clear();
                        }

                    }
                    
                    // The origin is saved to settings, and IsOriginCalibrated is set, only after
                    // the average is final.
                    Properties.Settings.Default.DMOriginX = Origin.X;
                    Properties.Settings.Default.DMOriginY = Origin.Y;
                    Properties.Settings.Default.Save();
                    IsOriginCalibrated = true;

                }

                // Progress is reported for every sample, including the last one, which carries 601
                // steps against 600.
                if (Calibrating != null)
                    Calibrating.Invoke(this, new CalibratingEventArgs(_nbStepData, MaxStepData));
            }
        }



        public void resetLast()
        {
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Called with true from Dispose().
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            // Releases only managed resources: the board connection.
            if (bDisposing)
                disconnectMbpDeviceInternal();
        }

        /// <summary>
        /// Device-specific correction applied to every accepted board sample before mirroring and
        /// the origin shift; the cursor path does not use it.
        /// </summary>
        public abstract PointF pointRecalculation(PointF point);

        internal abstract void finalize();

        /// <summary>
        /// Does nothing here; overrides decide what the setting does.
        /// </summary>
        internal virtual void SetDoUseStableSampleRate(bool doUseStableSampleRate)
        {
        }

        /// <summary>
        /// Hooks the subclasses implement; the disconnect hook is used by DisconnectFromMbpDevice,
        /// when entering mouse mode, and when disposing.
        /// </summary>
        protected abstract bool isConnected();

        protected abstract bool connectMbpDeviceInternal();

        protected abstract bool disconnectMbpDeviceInternal();

        #region calculate Methods 
        //Normalizes Point in Pixel into a value which could be upscaled without knowledge of Resolution
        public PointF normalizePoint(PointF pt, float zoom, Rectangle bounds, float sysCal)
        {
            PointF newPt = new PointF();

            // In mouse mode the first two terms cancel, even for odd widths under integer
            // division, leaving pt.X / bounds.Width; for example, 960 on a rectangle 1920 wide
            // gives 0.5, and zoom and sysCal are ignored.
            if (UseMouseMode)
            {
                newPt.X = (-(bounds.Width) / 2 + bounds.Width / 2 + pt.X ) / bounds.Width;
                newPt.Y = (-(bounds.Height) / 2 + bounds.Height / 2 + pt.Y ) / bounds.Height;
            }
            else
            {
                // Board mode zooms about the rectangle centre and then scales by sysCal: with
                // width 100 and zoom 2, X = 50 gives (-100 + 50 + 100) / 100 = 0.5, and X = 75
                // gives 1.0.
                newPt.X = sysCal * (((-bounds.Width * zoom) / 2 + bounds.Width / 2 + pt.X * zoom) / bounds.Width);
                newPt.Y = sysCal * (((-bounds.Height * zoom) / 2 + bounds.Height / 2 + pt.Y * zoom) / bounds.Height);
            }

            return newPt;
        }

        /// <summary>
        /// Same conversion with a sysCal of 1.
        /// </summary>
        public PointF normalizePoint(PointF pt, float zoom, Rectangle bounds)
        {
            return normalizePoint(pt, zoom, bounds, 1);
        }

        //Presence of Point into a scaled Form
        public PointF DeNormalizePoint(PointF pt, float zoom, Rectangle bounds, float sysCal)
        {
            PointF newPt = new PointF();

            if (UseMouseMode)
            {
                // Inverse of the mouse-mode branch of normalizePoint: 0.5 on a width of 1920 gives
                // 960.
                newPt.X = pt.X * bounds.Width ;
                newPt.Y = pt.Y * bounds.Height ;
            }
            else
            {
                // Undoes sysCal first, then the centre zoom: with width 100, zoom 2 and sysCal 1,
                // the value 0.5 returns (50 + 100 - 50) / 2 = 50, matching normalizePoint.
                newPt.X = ((pt.X / sysCal * bounds.Width) + (bounds.Width * zoom) / 2 - bounds.Width / 2) / zoom ;
                newPt.Y = ((pt.Y / sysCal * bounds.Height) + (bounds.Height * zoom) / 2 - bounds.Height / 2) / zoom;
            }

            return newPt;
        }


        #endregion
    }
}
