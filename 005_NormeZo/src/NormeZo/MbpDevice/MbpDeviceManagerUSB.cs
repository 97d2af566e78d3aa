/*
 * Reads the board directly over its USB serial port, found through WMI by USB vendor and product
 * id and opened at 512000 baud. Bytes from SerialPort.DataReceived collect in a growing byte
 * buffer. They are scanned first for a sync marker pair, 0x10 0x10 or 0x11 0x11, and then cut into
 * 6-byte frames whose x/y values go into a second, ushort buffer. A background thread drains that
 * point buffer about every millisecond and raises DataRecieved per pair. A periodic multimedia
 * timer restarts receiving when no bytes arrive, and WMI device-change watchers connect and
 * disconnect on plug events. CS_HandleData guards the byte buffer and g_CS_MetaData the point
 * buffer; resetReceivingData takes g_CS_MetaData first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.IO.Ports;
using Helper;
using NormeZo.MbpDevice.Helper;
using System.Reflection;
using System.Management;
using System.Windows.Forms;
using System.Linq;


namespace NormeZo.MbpDevice
{
    public class MbpDeviceManagerUSB : MbpDeviceManager
    {
        protected IntPtr _windowHandle;

        /// <summary>
        /// Matched as a substring of the WMI PNPDeviceID to tell the board's COM port from other
        /// serial ports.
        /// </summary>
        private const string VID_PID = "VID_2436&PID_0301";
        
        private string _comPortName = null;
        private SerialPort _comPort = null;
        /// <summary>
        /// Number of frames decoded so far; it sets how often the per-point trace is written.
        /// </summary>
        public int s_nbInDataPoints = 0;
        /// <summary>
        /// Set by disconnectDevice and finalize and cleared by connectDevice. While set, incoming
        /// bytes are read off the port and thrown away.
        /// </summary>
        private volatile bool m_isFinalizing = false;
        private DateTime m_startTime = new DateTime(0001, 1, 1, 0, 0, 0);

        private Guid UsbDevicesGuid = new Guid("{A5DCBF10-6530-11D2-901F-00C04FB951ED}");

        private IntPtr _handle = IntPtr.Zero;
        /// <summary>
        /// Starting size of both the byte buffer and the point buffer; the byte buffer starts at
        /// 2048 bytes and the point buffer at 2048 values.
        /// </summary>
        private const int NbInitMaxReceivingData = 2048;
        /// <summary>
        /// Frame length: 4 data bytes followed by a 2-byte marker.
        /// </summary>
        private const int NbWaitForBytes = 6;
        private byte[] m_receivingData = null;
        /// <summary>
        /// Set by the data handler and cleared on every time-out tick. It is still false at a tick
        /// only if no bytes came in during the whole period.
        /// </summary>
        volatile private bool m_hasNewDataArrived = false;
        volatile private bool m_isReceiving = false;
        /// <summary>
        /// False until the first marker pair is found. Until then bytes are scanned for a marker,
        /// and afterwards they are decoded as frames.
        /// </summary>
        volatile private bool m_isInitialized = false;
        /// <summary>
        /// True when the sync marker was 0x10 0x10 and false for 0x11 0x11.
        /// </summary>
        private bool m_is50msFirmware = false;
        private UInt16 m_x = 0;
        private UInt16 m_y = 0;
        /// <summary>
        /// Fill level of m_receivingData in bytes.
        /// </summary>
        int m_posReceivingData = 0;
        int m_maxReceivingData = 0;
        /// <summary>
        /// Index in m_receivingData where the next marker pair is expected.
        /// </summary>
        int m_posCheckData = 0;
        int m_posWrittenDataPoints = 0;
        /// <summary>
        /// The point buffer holds x,y values alternately. m_posReceivedDataPoints is its fill level
        /// in values; getReceivedPointsBuffer resets it to 0.
        /// </summary>
        int m_posReceivedDataPoints = 0;
        int m_maxDataPoints = 0;
        UInt16[] m_dataPoints = null;
        Helper.Win32MMTimer m_timeOutTimer = new Helper.Win32MMTimer();
        DateTime m_startTimeTimerEvent = new DateTime(0001, 1, 1, 0, 0, 0);

        /// <summary>
        /// With this value the _logLevel &gt; 1 checks pass, so those traces are written.
        /// </summary>
        private int _logLevel = 0xA;
        public MbpDeviceManagerUSB(IntPtr handle, bool doUseStableSampleRate)
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            DateTime binaryTime = new DateTime(2000, 1, 1).AddDays(v.Build).AddSeconds(v.Revision * 2);
            Trace.WriteLine("MBP DeviceManager (MBPDLL): build:" + v + ", build date:" + binaryTime);

            _handle = handle;

            // The WMI watchers start before the first port search, so a plug event can already
            // trigger a connect while the constructor is still running.
            initWatchers();

            // The polling thread starts before initialize. Until points exist it drains empty
            // arrays and raises nothing.
            _readThread = new Thread(readingLoop);
            _readThread.IsBackground = true;
            _readThread.Name = "MbpDeviceManagerUSB._readThread";
            _readThread.Start();

            // A board that is not plugged in only skips the success trace. The insert watcher can
            // connect it later.
            if (initialize())
            {
                Trace.WriteLine(String.Format("{0}: MainWindow.OnHandleCreated 200 : C#-ComPort initialized successfully", DateTime.Now));
            }

            _interval = 5.0;
            _timerReading = new System.Timers.Timer(_interval);
            _timerReading.AutoReset = true;
            _timerReading.Elapsed += new ElapsedEventHandler(_timerReading_Elapsed);

            // Origin vom Sensor
            if (NormeZo.Properties.Settings.Default.MW_DoAutomaticCalibration)
            {
                IsOriginCalibrated = true;
                Origin = new PointF(Properties.Settings.Default.DMOriginX, Properties.Settings.Default.DMOriginY);
            }
            else
            {
                IsOriginCalibrated = false;
                Origin = new PointF(MbpDeviceMiddleValue, MbpDeviceMiddleValue);
            }
            DeviceID = Properties.Settings.Default.DMDeviceID;
            _mirrorX = Properties.Settings.Default.DMMirrorX;
            _mirrorY = Properties.Settings.Default.DMMirrorY;
            DataFilter = new DF_DepthPass(Properties.Settings.Default.DFBufferLength);
        }

        private ManagementEventWatcher m_insertWatcher;
        private ManagementEventWatcher m_removeWatcher;

        private bool initialize()
        {
            Trace.WriteLineIf(_logLevel > 1, "MBPUsbCdcComPort::initialize() 000");
            // Short-circuit: connectDevice runs only when a matching COM port name was found.
            return findOurMbpComPort() && connectDevice(); 
        }

        internal override void finalize()
        {
            Trace.WriteLineIf(_logLevel > 1, "MBPUsbCdcComPort::finalize() 000");
            // Stops receiving and closes the port, then frees both buffers.
            m_isFinalizing = true;
            disconnectDevice();
            resetReceivingData();

        }

        protected override bool disconnectMbpDeviceInternal()
        {
            return disconnectDevice();
        }
        protected override bool connectMbpDeviceInternal()
        {
            return connectDevice();
        }

        /// <summary>
        /// Always returns true, whether or not a port was open. m_isFinalizing is set before the
        /// port is closed so that late DataReceived calls drop their bytes.
        /// </summary>
        private bool disconnectDevice()
        {
            Trace.WriteLineIf(_logLevel > 1, "MBPUsbCdcComPort::disconnectDevice() 000");
            m_isFinalizing = true;
            m_hasNewDataArrived = false;
            m_isInitialized = false;

            if (isConnected())
            {
                if (m_isReceiving)
                {
                    endReceiving();
                }
                if (_comPort.IsOpen)
                {
                    _comPort.Close();
                }
                // Clearing _comPort is what makes isConnected and IsDevicePresent report false.
                _comPort = null;
            }
            return true;
        }

        bool m_isFirstRead = true;
        /// <summary>
        /// Returns false while already receiving, when no port name is known, or when Open throws;
        /// in the last case _comPort is cleared. Returns true once receiving has started with a
        /// 3000 ms time-out.
        /// </summary>
        private bool connectDevice()
        {
            if (m_isReceiving)
            {
                return false;
            }
            Trace.WriteLineIf(_logLevel > 1, "MBPUsbCdcComPort::connectDevice() 000");
            m_isFinalizing = false;
            // The first non-empty chunk read after each connect is dropped by
            // newDataFromComPortReceived.
            m_isFirstRead = true;

            if (_comPort == null && _comPortName != null)
            {
                // Opened with 8 data bits, no parity and one stop bit at 512000 baud.
                _comPort = new SerialPort(_comPortName, 512000, Parity.None, 8, StopBits.One);
            }
            if (_comPort != null)
            {
                if (!_comPort.IsOpen)
                {
                    try
                    {
                        _comPort.Open();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Open Comport Exception:");
                        Trace.WriteLine(ex.Message);
                        Trace.WriteLine(ex.StackTrace);
                        _comPort = null;
                        return false;
                    }
                }
                // Receiving starts only once the port is open. The 3000 ms time-out timer then
                // covers the case where no data arrives.
                startReceiving(3000);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The receive buffers are reset and allocated before the handlers are attached, so the
        /// first DataReceived call finds an empty 2048-byte buffer and m_posCheckData at 12.
        /// </summary>
        private void startReceiving(int timeOut)
        {
            global::Helper.Auxiliary.logprint(1, String.Format("MBPUsbCdcComPort::startReceiving() 001 : stable={0}", m_doUseStableSampleRate));
            m_startTime = new DateTime(0001, 1, 1, 00, 00, 0000);
            prepareReceivingData();
            m_hasNewDataArrived = false;
            m_isReceiving = true;

            // Each start adds one subscription to each event and endReceiving removes one. Start
            // and end have to stay paired, or handlers would run more than once per event.
            DataRecieved += _mbpComDevice_DataRecieved;
            _comPort.DataReceived += new SerialDataReceivedEventHandler(newDataFromComPortReceived);
            startTimeOutTimer(timeOut);
            if (m_doUseStableSampleRate)
            {
                m_startTimeTimerEvent = new DateTime(0001, 1, 1, 0, 0, 0);
            }
        }

        /// <summary>
        /// A timer that is already running is left as it is: its period does not change and no
        /// second Tick handler is added. The new period therefore only takes effect after
        /// endReceiving has stopped and released the timer.
        /// </summary>
        private void startTimeOutTimer(int timeOut)
        {
            if (m_timeOutTimer == null)
            {
                m_timeOutTimer = new Helper.Win32MMTimer();             
            }
            else if (m_timeOutTimer.IsRunning)
            {
                return;
            }

            m_timeOutTimer.Period = timeOut;
            m_timeOutTimer.Resolution = 0;
            m_timeOutTimer.Tick +=  timeOutEvent;
            m_timeOutTimer.Mode = Helper.Win32MMTimer.TimerMode.Periodic;
            m_timeOutTimer.Start();           
        }

        /// <summary>
        /// Runs on every period of the multimedia timer. The restart happens only after sync and
        /// only when a whole period passed without bytes. It consists of ending the receive,
        /// handling what is left, disconnecting and connecting again, then raising OnDataTimeOut.
        /// </summary>
        private void timeOutEvent(object sender, EventArgs e)
        {
            if (m_isReceiving && !m_hasNewDataArrived && m_isInitialized)
            {
                global::Helper.Auxiliary.logprint(String.Format("receive: No new data received since {0} seconds. Stop receiving.", m_timeOutTimer.Period/1000d));
                endReceiving();
                handleReceivedData();
                disconnectDevice();
                connectDevice();
                OnDataTimeOut(new EventArgs());
            }
            // Cleared on every tick, so each period has to bring new bytes of its own.
            m_hasNewDataArrived = false;
        }

        private void newDataFromComPortReceived(object sender, SerialDataReceivedEventArgs ev)
        {
            try
            {
                if (!_comPort.IsOpen)
                {
                    return;
                }
                // All pending bytes are read before the checks below, so the port is drained even
                // when the bytes are then dropped.
                int countRead = _comPort.BytesToRead;
                byte[] readByte = new byte[countRead];
                _comPort.Read(readByte, 0, countRead);

                if (countRead == 0 || !m_isReceiving || m_isFinalizing)
                {
                    return;
                }
                if (m_isFirstRead)
                {
                    m_isFirstRead = false;
                    return;
                }
                lock (CS_HandleData)
                {
                    // Grows the buffer when the new bytes would reach its end, or when it was
                    // freed. For example, with max 2048, pos 2040 and 20 new bytes, the new size
                    // is max(2*2048+20, 2060) = 4116, and the first 2040 bytes are copied over.
                    if (m_posReceivingData + countRead >= m_maxReceivingData || m_receivingData == null)
                    {
                        Trace.WriteLineIf(_logLevel > 1, String.Format("Create new receiving buffer (size={0})", m_maxReceivingData));
                        int newMax = Math.Max(2 * m_maxReceivingData + countRead, m_posReceivingData + countRead);
                        byte[] newReceivingData = new byte[newMax];
                        for (int i = 0; i < newMax; i++)
                        {
                            newReceivingData[i] = 0;
                        }
                        if (m_receivingData != null)
                        {
                            Buffer.BlockCopy(m_receivingData, 0, newReceivingData, 0, m_posReceivingData);
                            m_receivingData = null;
                        }
                        m_receivingData = newReceivingData;
                        m_maxReceivingData = newMax;
                    }
                    Buffer.BlockCopy(readByte, 0, m_receivingData, m_posReceivingData, countRead);
                    m_posReceivingData += countRead;
                    m_hasNewDataArrived = true;
                }
                // Decoding runs outside the lock on the serial event thread; the time-out path can
                // also call it from the timer thread.
                handleReceivedData();
            }
            catch (Exception)
            {
                Trace.WriteLine("Exception 1001");
            }
        }

        private void handleReceivedData()
        {
            if (!m_isInitialized)
            {
                handleReceivedDataBeforeSynchronization();
            }
            else
            {
                handleReceivedDataAfterSynchronization();
            }
        }

        /// <summary>
        /// Waits for more than m_posCheckData bytes, at first 13 after a reset, then looks for the
        /// first marker pair anywhere in the buffer.
        /// </summary>
        private void handleReceivedDataBeforeSynchronization()
        {
            if (m_posReceivingData < m_posCheckData + 1)
            {
                return;
            }
            for (int i = 0; i < m_posReceivingData - 1; i++)
            {
                if ((m_receivingData[i] == 0x10 && m_receivingData[i + 1] == 0x10) || (m_receivingData[i] == 0x11 && m_receivingData[i + 1] == 0x11))
                {
                    // The next marker is expected 6 bytes on, after 4 data bytes. For a marker at
                    // index 3, the first frame's marker is checked at 9, with its data in bytes 5
                    // to 8.
                    m_posCheckData = i + 6;
                    m_isInitialized = true;
                    m_is50msFirmware = (m_receivingData[i] == 0x10 && m_receivingData[i + 1] == 0x10);
                    // Asks for a 1000 ms period. If the 3000 ms timer from startReceiving is still
                    // running, this call leaves it as it is.
                    startTimeOutTimer(1000);
                    return;
                }
            }
        }

        DateTime m_timeReceiveInPointOld = new DateTime(0001, 1, 1, 0, 0, 0);
        /// <summary>
        /// Each marker at posCheckData closes a frame whose 4 data bytes sit just before it. The
        /// same marker pairs as for the sync are accepted, 0x10 0x10 or 0x11 0x11.
        /// </summary>
        private void handleReceivedDataAfterSynchronization()
        {
            // Loops while a whole marker pair, two bytes, fits behind m_posCheckData.
            while (m_posCheckData < m_posReceivingData - 1)
            {
                try
                {
                    if ((m_receivingData[m_posCheckData] == 0x10 && m_receivingData[m_posCheckData+1] == 0x10) || (m_receivingData[m_posCheckData] == 0x11 && m_receivingData[m_posCheckData+1] == 0x11))
                    {
                        // Bytes are big-endian. x comes from the two bytes just before the marker
                        // and y from the two before those. Adding 32767 wraps in 16 bits, so raw
                        // 0x0000 gives 32767, raw 0x0002 gives 32769 and raw 0xFFFF gives 32766.
                        UInt16 x = (UInt16)(m_receivingData[m_posCheckData - 2] << 8);
                        x += m_receivingData[m_posCheckData - 1];
                        x += 32767;
                        UInt16 y = (UInt16)(m_receivingData[m_posCheckData - 4] << 8);
                        y += m_receivingData[m_posCheckData - 3];
                        y += 32767;
                        m_x = x;
                        m_y = y;
                        var dt = System.DateTime.Now;
                        if (s_nbInDataPoints % 10 == 0)
                        {
                            Auxiliary.WriteLine(11, String.Format("IN  Point [{0}]: {1}/{2} at {3},{4:000}ms   deltaT={5:000}ms", s_nbInDataPoints, m_x, m_y, dt, dt.Millisecond, (dt - m_timeReceiveInPointOld).TotalMilliseconds));
                        }
                        s_nbInDataPoints++;
                        m_timeReceiveInPointOld = dt; 
    
                        lock (CS_HandleData)
                        {
                            // The marker and everything after it move to the front of the buffer.
                            // The marker then sits at 0 and 1, and the += 6 below moves the check
                            // to index 6, the marker of the next frame.
                            Buffer.BlockCopy(m_receivingData, m_posCheckData, m_receivingData, 0, m_posReceivingData - m_posCheckData);
                            m_posReceivingData -= m_posCheckData;
                            m_posCheckData = 0;

                            for (int j = m_maxReceivingData - m_posReceivingData, i = m_posReceivingData; i < j; i++)
                            {
                                m_receivingData[i] = 0;
                            }
                        }

                        addPointToDataBuffer(x, y);
                    }
                    else
                    {
                        // A missing marker where one is expected stops receiving, traces the
                        // error, fails a Trace.Assert and frees the buffers.
                        endReceiving();
                        
                        Trace.WriteLine(String.Format("\n\n{0} : ERROR : LineBreak is not at correct position\n\n", DateTime.Now));
                        Trace.Assert(false);

                        resetReceivingData();
                    }
                    // Runs after both branches. After a reset this moves m_posCheckData from 12 to
                    // 18.
                    m_posCheckData += 6;
                }
                catch
                {
                }
            }
        }

        private void prepareReceivingData()
        {
            // resetReceivingData leaves m_receivingData null, so a fresh 2048-byte array is
            // allocated here.
            resetReceivingData();
            m_maxReceivingData = NbInitMaxReceivingData;
            m_receivingData = new byte[m_maxReceivingData];
        }

        private void  resetReceivingData()
        {
            lock (g_CS_MetaData)
            {
                lock (CS_HandleData)
                {
                    m_receivingData = null;
                    m_posReceivingData = 0;
                    m_maxReceivingData = NbInitMaxReceivingData;
                    // The first sync check waits for 13 bytes, twice the frame length plus one.
                    m_posCheckData = 2 * NbWaitForBytes;

                    m_dataPoints = null;
                    m_posReceivedDataPoints = 0;
                    m_posWrittenDataPoints = 0;
                    m_maxDataPoints = NbInitMaxReceivingData;
                }
            }
        }

        private bool isInitialized()
        {
            return m_isInitialized;
        }

        void endReceiving()
        {
            Trace.WriteLineIf(_logLevel > 1, "MBPUsbCdcComPort::endReceiving() 000");
            // A new delegate for the same method and target equals the one that was subscribed, so
            // this removes the handler that startReceiving added.
            _comPort.DataReceived -= new SerialDataReceivedEventHandler(newDataFromComPortReceived);
            DataRecieved -= _mbpComDevice_DataRecieved;
            m_isReceiving = false;

            // The timer is released here. The next startTimeOutTimer then creates a new one, which
            // is how a later call can set a different period.
            m_timeOutTimer.Stop();
            m_timeOutTimer = null;
            Trace.WriteLineIf(_logLevel > 1, "MBPUsbCdcComPort::endReceiving() 999");
        }
        
        /// <summary>
        /// Keeps only the names that SerialPort.GetPortNames lists and that also appear as DeviceID
        /// in WMI Win32_SerialPort. The first one whose PNPDeviceID contains VID_PID wins.
        /// _comPortName stays null when none matches.
        /// </summary>
        private bool findOurMbpComPort()
        {
            _comPortName = null;
            
            string[] availableSerielPortNames = SerialPort.GetPortNames();

            using (ManagementObjectSearcher win32SerialPorts = new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
            {
                List<ManagementBaseObject> managedSerialPorts = win32SerialPorts.Get().Cast<ManagementBaseObject>().ToList();
                var serielPortMatch = from n in availableSerielPortNames
                                   join p in managedSerialPorts on n equals p["DeviceID"].ToString()
                                   select p;

                foreach (var port in serielPortMatch.ToList())
                {
                    if ((port["PNPDeviceID"] as string).Contains(VID_PID))
                    {
                        _comPortName = port["DeviceID"] as string;
                        global::Helper.Auxiliary.WriteLine(11, "Found MbpDevice in ComPortList : " + _comPortName);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Appends one x,y pair. The buffer grows to 2*max+2 values when fewer than three free
        /// slots remain, or when it was freed: with max 2048 and pos 2046 it becomes 4098.
        /// </summary>
        private void  addPointToDataBuffer(UInt16 x, UInt16 y)
        {
            lock (g_CS_MetaData)
            {
                if (m_posReceivedDataPoints + 2 >= m_maxDataPoints || m_dataPoints == null)
                {
                    int newMax = 2 * m_maxDataPoints + 2;
                    UInt16[] newDataPoints = new UInt16[newMax];
                    for (int i = 0; i < newMax; i++)
                    {
                        newDataPoints[i] = 0;
                    }
                    if (m_dataPoints != null)
                    {
                        Buffer.BlockCopy(m_dataPoints, 0, newDataPoints, 0, 2 * m_posReceivedDataPoints);
                        m_dataPoints = null;
                    }
                    m_dataPoints = newDataPoints;
                    m_maxDataPoints = newMax;
                }
                m_dataPoints[m_posReceivedDataPoints] = x;
                m_dataPoints[m_posReceivedDataPoints + 1] = y;
                m_posReceivedDataPoints += 2;
            }
        }

        /// <summary>
        /// event der liefert die von MBPdll empfangenen Daten.
        /// MBPDll Event: Wenn neue Daten empfangen worden sind, dann wird in der InvokeDataReceived() Methode
        /// dieses Event ausgelöst
        /// </summary>
        public event DataRecievedEventHandler DataRecieved;
        DateTime _oldTime = DateTime.Now;
        /// <summary>
        /// Diese Methode wird solange aufgerufen, wie in {readingLoop() Schleife} neue Daten empfangen werden.
        /// D.h.: Die Punkte/Koordinaten können aus dem PIC in das USB gelesen werden.
        /// Diese Methode invoked nun das event = "DataRecieved" aus dieser Klasse
        /// </summary>
        public void InvokeDataReceived()
        {
            // Die empfangenen PUNKTE/KOORDINATEN des zuletzt ausgeführten SerialDataReceived event-Schleifendurchlaufes
            // werden übergeben.
            ushort[] buffer = getReceivedPointsBuffer();
            // Pairs are taken from the drained buffer as x then y. An odd trailing value is not
            // delivered.
            for (int i = 0; i + 1 < buffer.Length; i += 2)
            {
                if (DataRecieved != null)
                {
                    // die Liste(!) aller observer(!) der DataRecieved Event wird abgearbeitet
                    if (Program.UseStableSampleRate)
                    {
                        // In stable mode handlers run synchronously on the reading thread, and any
                        // exception they throw is swallowed. Each point is logged with the time
                        // since the previous one.
                        if (DataRecieved != null)
                        {
                            global::Helper.Auxiliary.WriteLine(11, string.Format("IDR Point [{0}] {1}/{2} at {3},{4} deltaT={5}ms", _ixIdrPoints, buffer[i], buffer[i+1], DateTime.Now, DateTime.Now.Millisecond, (DateTime.Now-_oldTime).TotalMilliseconds));
                            _ixIdrPoints++;
                            _oldTime = DateTime.Now;
                            try
                            {
                                DataRecieved.Invoke(this, new DataRecievedEventArgs(buffer[i], buffer[i + 1]));
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        if (DataRecieved != null)
                        {
                            // In the other mode each handler is started asynchronously with
                            // BeginInvoke, so handler calls can overlap and their order is not
                            // fixed.
                            foreach (DataRecievedEventHandler handler in DataRecieved.GetInvocationList())
                            {
                                handler.BeginInvoke(this, new DataRecievedEventArgs(buffer[i], buffer[i + 1]), null, null);
                            }
                        }
                    }
                }
            }
        }
        private int _ixIdrPoints = 0;
        Thread _readThread = null;
        ManualResetEvent _stopReadingEvent = new ManualResetEvent(false);
        private void readingLoop()
        {
            Trace.WriteLine(String.Format("{0}: START MBP_ComPortDevice._readThread.readingLoop()", DateTime.Now));
            while (true)
            {
                // Waits up to 1 ms for the stop signal from Dispose, then drains and delivers any
                // pending points.
                if (_stopReadingEvent.WaitOne(1)) 
                {
                    break;
                }

                InvokeDataReceived();
            }
        }
        public override void Dispose()
        {
            // The base class is disposed first; after that the polling thread is stopped and
            // joined.
            base.Dispose();
            _stopReadingEvent.Set();

            if (_readThread != null)
            {
                _readThread.Join();
            }
        }

        /// <summary>
        /// Hands out every value received since the last call and resets both positions.
        /// Buffer.BlockCopy counts bytes, so 2*nbData bytes copy nbData ushort values. With nothing
        /// pending it returns an empty array.
        /// </summary>
        private ushort[] getReceivedPointsBuffer()
        {
            ushort[] data = null;
            lock (g_CS_MetaData)
            {
                int nbData = m_posReceivedDataPoints - m_posWrittenDataPoints;
                data = new ushort[nbData];
                if (nbData > 0)
                {
                    Buffer.BlockCopy(m_dataPoints, m_posWrittenDataPoints, data, 0, 2 * nbData);
                    m_posWrittenDataPoints = 0;
                    m_posReceivedDataPoints = 0;
                }
            }
            return data;
        }
        private object CS_HandleData = new object();
        private object g_CS_MetaData = new object();

        public override bool IsDevicePresent
        {
            get
            {
                return isConnected();
            }
        }

        public override PointF pointRecalculation(PointF point)
        {
            return point;
        }

        private volatile bool m_doUseStableSampleRate = true;
        internal override void SetDoUseStableSampleRate(bool doUseStableSampleRate)
        {
            m_doUseStableSampleRate = doUseStableSampleRate;
        }

        private Stopwatch _stopWatch = new Stopwatch();

        protected override bool isConnected()
        {
            // Connected here only means that a SerialPort object exists: connectDevice creates it
            // and disconnectDevice clears it.
            return _comPort != null;
        }

        #region USB-Plug&Play
        /// <summary>
        /// Two WMI queries on Win32_DeviceChangeEvent, one for EventType 2 (device arrival) and one
        /// for EventType 3 (device removal). Their handlers run on WMI threads.
        /// </summary>
        private void initWatchers()
        {
            Trace.WriteLine("WATCHER init");
            var insertQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            m_insertWatcher = new ManagementEventWatcher(insertQuery);
            m_insertWatcher.EventArrived += new EventArrivedEventHandler(DeviceInsertedEvent);
            m_insertWatcher.Start();

            var removeQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
            m_removeWatcher = new ManagementEventWatcher(removeQuery);
            m_removeWatcher.EventArrived += new EventArrivedEventHandler(DeviceRemovedEvent);
            m_removeWatcher.Start();
        }

        private void DeviceInsertedEvent(object sender, EventArrivedEventArgs e)
        {
            // Any device arrival triggers a new port search. It also refreshes _comPortName, and
            // the board is connected only if it is found and no port is set up yet.
            if (findOurMbpComPort() && !isConnected())
            {
                ConnectToMbpDevice();
            }
        }

        private void DeviceRemovedEvent(object sender, EventArrivedEventArgs e)
        {
            // Disconnects only when the board's port has disappeared from the port list while a
            // port is still set up.
            if (!findOurMbpComPort() && isConnected())
            {
                DisconnectFromMbpDevice();
            }
        }
        #endregion

    }
}
