/*
 * Drives the board through the native MBP_ComPortDll_Cpp wrapper, which is initialized with the
 * window handle and reports back through window messages. WndProc turns those messages into
 * connect and disconnect steps, a time-out event, or a notice followed by application exit.
 * WM_DEVICECHANGE is passed on to the DLL. While connected, an MBP_ComPortDeviceReadingLoop owns a
 * background thread that pulls the DLL's current buffer about every millisecond and raises
 * DataRecieved once for each x/y pair. The DLL's new-data message makes the same pull from the
 * message thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Timers;
using NormeZo.LogEntry;
using NormeZo.MbpUtil;
using System.Reflection;
using System.Management;
using System.Windows.Forms;
using System.Linq;
using NormeZo.MbpDevice.Helper;

namespace NormeZo.MbpDevice
{
    /// <summary>
    /// Device manager variant that leaves port handling and framing to the native DLL and only
    /// adapts its calls and window messages to the MbpDeviceManager base class.
    /// </summary>
    public class MbpDeviceManagerUSB_Cpp : MbpDeviceManager
    {

        protected IntPtr _windowHandle;
        
        public MBP_ComPortDeviceReadingLoop _mbpComDevice = null;

        /// <summary>
        /// Windows device interface class GUID for USB devices; nothing else in this class reads
        /// it.
        /// </summary>
        private Guid UsbDevicesGuid = new Guid("{A5DCBF10-6530-11D2-901F-00C04FB951ED}");

        private IntPtr _usbEventHandle = IntPtr.Zero;

        /// <summary>
        /// handle is the window that the DLL posts its messages to, so WndProc of that window must
        /// forward messages here.
        /// </summary>
        public MbpDeviceManagerUSB_Cpp(IntPtr handle)
        {
            // The assembly version is read as a build stamp: Build counts days from the start of
            // 2000 and Revision counts two-second steps. For example, Revision 1800 adds 3600
            // seconds, one hour.
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            DateTime binaryTime = new DateTime(2000, 1, 1).AddDays(v.Build).AddSeconds(v.Revision * 2);
            Trace.WriteLine("MBP DeviceManager CPP (MBPDLL): build:" + v + ", build date:" + binaryTime);

            MBP_ComPortDll_Cpp.Initialize(handle, 0);
            Trace.WriteLine(String.Format("{0}: MbpDeviceManagerUSB_Cpp : MBP_ComPortDll initialized successfully", DateTime.Now));

            // 5 ms auto-resetting timer handled by _timerReading_Elapsed in the base class; it is
            // created here but not started.
            _interval = 5.0;
            _timerReading = new System.Timers.Timer(_interval);
            _timerReading.AutoReset = true;
            _timerReading.Elapsed += new ElapsedEventHandler(_timerReading_Elapsed);
   
            // Origin vom Sensor
            if (NormeZo.Properties.Settings.Default.MW_DoAutomaticCalibration)
            {
                // With automatic calibration on, the saved origin from the settings counts as
                // already calibrated; otherwise both axes start at MbpDeviceMiddleValue and
                // calibration is still pending.
                IsOriginCalibrated = true;
                Origin = new PointF(Properties.Settings.Default.DMOriginX,  Properties.Settings.Default.DMOriginY);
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
            UseMouseMode = false;
        }
        public override bool IsDevicePresent 
        {
            get
            {
                // Presence is asked of the DLL on every read, so it can change between two calls.
                return MBP_ComPortDll_Cpp.IsConnected();
            }
        }
        public override PointF pointRecalculation(PointF point)
        {
            // Points pass through unchanged for this device.
            return point;
        }
        internal override void finalize()
        {
            MBP_ComPortDll_Cpp.Finalize();
        }
        internal override void SetDoUseStableSampleRate(bool doUseStableSampleRate)
        {
            // The DLL takes the flag as an int: true becomes 1 and false becomes 0.
            MBP_ComPortDll_Cpp.SetDoUseStableSampleRate(Convert.ToInt32(doUseStableSampleRate));
        }
        /// <summary>
        /// Returns true only for the time-out and wrong-line-break messages, after shutdown has
        /// been started. Every other message, including the handled ones, returns false.
        /// </summary>
        public override bool WndProc(ref Message m)
        {
            if (m.Msg == 0x465)  // MBPComPortDll_MsgDeviceChanged: Device hat sich geändert
            {
                Trace.WriteLine(String.Format("{0} WndProc 100 : received MBPComPortDll_MsgDeviceChanged ---------------> {1}", DateTime.Now, DateTime.Now.TimeOfDay.TotalMilliseconds));
                Trace.WriteLine(String.Format("{0} WndProc 120 : received MBPComPortDll_MsgDeviceChanged", DateTime.Now));
                // The device-changed message carries no state of its own, so the DLL is asked
                // again. The connect or disconnect runs before the arrival or removal event is
                // raised.
                if (MBP_ComPortDll_Cpp.IsConnected())
                {
                    Trace.WriteLine(String.Format("{0} WndProc 140 : board is connected", DateTime.Now));
                    ConnectToMbpDevice();
                    OnDeviceArrived( new DeviceChangedEventArgs( m.Msg, m.LParam, m.WParam));
                }
                else
                {
                    Trace.WriteLine(String.Format("{0} WndProc 160 : board is NOT connected", DateTime.Now));
                    DisconnectFromMbpDevice();
                    OnDeviceRemoved(new DeviceChangedEventArgs(m.Msg, m.LParam, m.WParam));
                }
            }

            // A data time-out is treated as fatal: listeners get OnDataTimeOut first, then a
            // notice is shown and Application.Exit is called.
            if (m.Msg == 0x2B76) // MBPComPortDll_MsgTimeOut: Es wurde kein Datenpunkt mehr geschickt und das Gerät daher abgeschaltet
            {
                Trace.WriteLine(String.Format("{0} MBPDLL -- WndProc : ERROR TimeOut 200: msg={1}, lp={2}, wp={3}", DateTime.Now, m.Msg, (int)m.LParam, (int)m.WParam));

                OnDataTimeOut(new EventArgs());

                Trace.WriteLine(String.Format("{0} WndProc : received MBPComPortDll_MBPComPortDll_MsgTimeOut", DateTime.Now));
                Trace.WriteLine("");
                Trace.WriteLine("");
                NotifyForm.Show(Resource.S_DeviceManager_ErrorTimeOut);
                Application.Exit();
                return true;
            }

            if (m.Msg == 0x467) // MBPComPortDll_MsgWrongLineBreak: Das == 0x1010-Line-Break wurde von der Firmwareseite nicht oder versetzt geschickt (PIC=falsche Firm.Ver)
            {
                Trace.WriteLine(String.Format("{0} WndProc 500 : received MBPComPortDll_MBPComPortDll_MsgWrongLineBreak", DateTime.Now));
                // Hier werden alle anderen Anwendungen geprüft, damit man hinterher sieht, was das Programm "drasselt"
                Trace.WriteLine("");
                // Every running process is logged with its priority class and processor time.
                // Either property can throw for processes it cannot read, so each read falls back
                // to a placeholder text.
                foreach (Process process in Process.GetProcesses()) {

                    string priorityClassString = "";
                    try
                    {
                        priorityClassString = process.PriorityClass.ToString();
                    }
                    catch 
                    {
                        priorityClassString = "-unbekannte Priority-";
                    }

                    string processorTimeString = "";
                    try
                    {
                        processorTimeString = process.TotalProcessorTime.ToString();
                    }
                    catch
                    {
                        processorTimeString = "-unbekannte ProcessorTime-";
                    }

                    Trace.WriteLine(String.Format("{0}: Process: name:{1} priority:{2} ProcessorTime:{3}", DateTime.Now, process.ProcessName, priorityClassString, processorTimeString));
                }
                Trace.WriteLine("");
                NotifyForm.Show(Resource.S_DeviceManager_ErrorWrongLineBreak);
                Application.Exit();
                return true;
            }

            if (m.Msg == 0x468) // MBPComPortDll_MsgNewDataAvailable: Das Gerät hat neue Daten gelesen und bereitgestellt
            {
                // The new-data message is ignored while no reading loop exists, that is, before
                // connectMbpDeviceInternal or after disconnectMbpDeviceInternal.
                if (_mbpComDevice != null)
                {
                    _mbpComDevice.InvokeDataReceived();
                }
            }

            if (m.Msg == 0x0219) //Standardwert WM_DEVICECHANGED
            {
                Trace.WriteLine(String.Format("{0} WndProc 700 : received WM_DEVICECHANGED (send to DLL)", DateTime.Now));
                // WM_DEVICECHANGE is handed to the DLL, which then decides whether to post its own
                // device-changed message.
                MBP_ComPortDll_Cpp.MessageToDll(m.Msg, m.WParam, m.LParam);
            }

            return false;
        }
        /// <summary>
        /// Tears the reader down only when one exists and the DLL reports the board gone. Returns
        /// true only in that case, so a call while the board is still connected changes nothing.
        /// </summary>
        protected override bool disconnectMbpDeviceInternal()
        {
            if (_mbpComDevice == null)
            {
                return false;
            }

            if (!MBP_ComPortDll_Cpp.IsConnected())
            {
                // The handler is unsubscribed before Dispose, and Dispose stops and joins the
                // reading thread.
                _mbpComDevice.DataRecieved -= _mbpComDevice_DataRecieved;
                _mbpComDevice.Dispose();
                _mbpComDevice = null;
                return true;
            }
            return false;
        }
        protected override bool connectMbpDeviceInternal()
        {
            // already connected ?
            if (_mbpComDevice != null)
            {
                // A reader that already exists means this manager is already connected, so no
                // second reader or thread is created.
                return false;
            }
            if (isConnected())
            {
                // Creating the reader starts its thread at once. The subscription follows, so
                // pairs read before it are not delivered.
                _mbpComDevice = new MBP_ComPortDeviceReadingLoop();
                _mbpComDevice.DataRecieved += _mbpComDevice_DataRecieved;
                Trace.WriteLine("ConnectToMBPComDevice 100 : Das EvdeTia Pro-Board ist angeschlossen!");
                return true;
            }
            Trace.WriteLine("Das EvdeTia Pro-Board ist NICHT angeschlossen!");

            return false;
        }

        protected override bool isConnected()
        {
            return MBP_ComPortDll_Cpp.IsConnected();
        }
    }


    /// <summary>
    /// Owns one background thread that polls MBP_ComPortDll_Cpp.GetCurrentBuffer and forwards each
    /// x/y pair to DataRecieved. InvokeDataReceived can also be called from outside, such as from
    /// WndProc.
    /// </summary>
    public class MBP_ComPortDeviceReadingLoop : IDisposable
    {
        /// <summary>
        /// event der liefert die von MBPdll empfangenen Daten.
        /// MBPDll Event: Wenn neue Daten empfangen worden sind, dann wird in der InvokeDataReceived() Methode
        /// dieses Event ausgelöst
        /// </summary>
        public event DataRecievedEventHandler DataRecieved;

        Thread _readThread = null;
        ManualResetEvent _stopReadingEvent;
        /// <summary>
        /// initializes data members
        /// </summary>
        public MBP_ComPortDeviceReadingLoop()
        {
            _stopReadingEvent = new ManualResetEvent(false);
            _readThread = new Thread(readingLoop);
            _readThread.IsBackground = true;
            _readThread.Name = "MBP_ComPortDevice._readThread";
            _readThread.Start();
        }
        /// <summary>
        /// Diese Methode wird solange aufgerufen, wie in {readingLoop() Schleife} neue Daten empfangen werden.
        /// D.h.: Die Punkte/Koordinaten können aus dem PIC in das USB gelesen werden.
        /// Diese Methode invoked nun das event = "DataRecieved" aus dieser Klasse
        /// </summary>
        public void InvokeDataReceived()
        {

            // Die empfangenen PUNKTE/KOORDINATEN des zuletzt ausgeführten SerialDataReceived event-Schleifendurchlaufes
            // werden übergeben.

            ushort[] buffer = MBP_ComPortDll_Cpp.GetCurrentBuffer();

            // Counts ushort values, not points: a buffer with three pairs adds 6.
            _nbReceivedData += buffer.Length;

            // The buffer holds x and y alternately. i + 1 < Length drops an unpaired last value,
            // so a length of 5 gives the pairs (0,1) and (2,3).
            for (int i = 0; i + 1 < buffer.Length; i += 2)
            {
                if (DataRecieved != null)
                {
                    // die Liste(!) aller observer(!) der DataRecieved Event wird abgearbeitet
                    if (Program.UseStableSampleRate)
                    {
                        // Stable sample rate: every handler runs synchronously on the calling
                        // thread, so the pairs arrive in order, one after another.
                        DataRecieved.Invoke(this, new DataRecievedEventArgs(buffer[i], buffer[i + 1]));
                    }
                    else
                    {
                        // Otherwise each handler is started asynchronously through the delegate's
                        // BeginInvoke. The order in which pairs are handled is then not fixed, and
                        // EndInvoke is not called.
                        foreach (DataRecievedEventHandler handler in DataRecieved.GetInvocationList())
                        {
                            handler.BeginInvoke(this, new DataRecievedEventArgs(buffer[i], buffer[i + 1]), null, null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Running total of ushort values taken from the DLL buffer; the class never resets it.
        /// </summary>
        public int _nbReceivedData = 0;
        private void readingLoop()
        {
            Trace.WriteLine(String.Format("{0}: START MBP_ComPortDevice._readThread.readingLoop()", DateTime.Now));
            while (true)
            {
                // The 1 ms wait both paces the loop and checks for the stop signal that Dispose
                // sets.
                if (_stopReadingEvent.WaitOne(1))
                {
                    break;
                }
                InvokeDataReceived();
            }
        }
        public void Dispose()
        {
            // Signal first, then Join: the loop sees the event within about a millisecond, and
            // Join blocks until its current InvokeDataReceived call returns.
            _stopReadingEvent.Set();
            if (_readThread != null)
            {   
                _readThread.Join();
            }
        }
    }
}
