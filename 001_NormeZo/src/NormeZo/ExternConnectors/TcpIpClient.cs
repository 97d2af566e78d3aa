/*
 * Connects as a client to two localhost TCP ports, one streaming samples and one carrying short
 * XML-like command tags, and turns their traffic into events and a bounded point buffer. Data
 * reads are cut into X/Y float pairs, which are appended to a locked linked list and each raised
 * through OnNewData; callers drain that list with the Get methods. Command reads are appended to a
 * shared text buffer, where known tags become OnCommand calls. A helper thread can also pick a
 * tagged reply out of that buffer for a request sent by sendCommandAndWaitForAnswer. Connect must
 * run before any send method, and Disconnect tears both sockets down.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using Helper;





namespace NormeZo.ExternConnectors
{
    /// <summary>
    /// DeviceArrived is raised only when both sockets are connected, and DeviceRemoved only when
    /// neither is, so a state with just one live link raises neither event.
    /// </summary>
    public class TcpIpClient
    {
        #region Event handling

        public delegate void CommandEventHandler(object sender, CommandEventArgs args);

        public delegate void DataTimeOutEventHandler(object sender, EventArgs args);

        public delegate void DeviceArrivedEventHandler(object sender, EventArgs args);

        public delegate void DeviceRemovedEventHandler(object sender, EventArgs args);

        /// <summary>
        /// A constant above zero, so every Trace.WriteLineIf guarded by it writes its line.
        /// </summary>
        private const int _logLevel = 10;
        

        public delegate void NewDataEventHandler(object sender, NewDataEventArgs args);

        /// <summary>
        /// A public delegate field rather than an event, so outside code may assign or invoke it
        /// directly; newCommandRecieved calls it once for each parsed command.
        /// </summary>
        public CommandEventHandler OnCommand;

        public string Version
        {
            // A fixed string written to the log at construction, separate from the assembly
            // version logged beside it.
            get { return "1.0.0.0"; }
        }

        public event NewDataEventHandler OnNewData;

        #endregion

        #region Privates
        /// <summary>
        /// True only while both socket objects exist and report connected; it does not depend on
        /// DeviceArrived having been raised.
        /// </summary>
        public bool IsDevicePresent
        {
            get { return _dataSocket != null && _dataSocket.IsConnected && _commandSocket != null && _commandSocket.IsConnected; }
        }
        /// <summary>
        /// Guards _filteredDataBuffer and _bufferLength between the data receive handler and the
        /// public Get methods.
        /// </summary>
        object _filteredBufferAccessLocker = new object ();
        private IntPtr _windowHandle;

        /// <summary>
        /// Upper bound on buffered points; when an added point pushes the count past it, the oldest
        /// point is dropped.
        /// </summary>
        private int _bufferLength;

        private int _waitForConnectTimeInMilliseconds = 5000;

        private LinkedList<PointF> _filteredDataBuffer;

        private const bool _useThread = true;

        private string _logFilePath;
        private Encoding _commandEncoding = Encoding.UTF8;
        private string _commandInputBuffer = "";
        private readonly object _cmdInBufLock = new object(); // the socket's reading thread and the answer waiter share the buffer

        /// <summary>
        /// Request tag that waitForCommandAnswer searches for, and the content it found; both are
        /// volatile because the sending thread and the waiting thread read and write them.
        /// </summary>
        private volatile string _waitingTag;
        private volatile string _waitingResult;
        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
        private DateTime m_lastTimeDeviceChanged = new DateTime(1, 1, 1);

        private MtSocket2 _dataSocket;
        private MtSocket2 _commandSocket;
        /// <summary>
        /// Running sample index passed in NewDataEventArgs; it is pre-incremented, so the first
        /// sample gets 1, and neither Connect nor Disconnect resets it.
        /// </summary>
        int _dataCounter = 0;
        #endregion

        #region Constructors
        public TcpIpClient() : this(5000)
        {
        }

        public TcpIpClient(int waitForConnectTimeInMilliseconds) : this(null, waitForConnectTimeInMilliseconds)
        {

        }
        public TcpIpClient(string logFilePath) : this(logFilePath, 5000)
        {

        }
        /// <summary>
        /// The other constructors chain to this one, defaulting to a null log path and a 5000 ms
        /// wait time.
        /// </summary>
        public TcpIpClient(string logFilePath, int waitForConnectTimeInMilliseconds)
        {
            _waitForConnectTimeInMilliseconds = waitForConnectTimeInMilliseconds;
            // With a path, a listener appends to mbpDllCs.log in that folder, opened with shared
            // read/write access; without one, output goes only to the Trace listeners already
            // registered.
            if (logFilePath != null)
            {
                _logFilePath = logFilePath;
                TraceSwitch traceSwitch = new TraceSwitch("TraceSwitch", "Switches trace levels");

                // the logger level stop logging after:
                traceSwitch.Level = TraceLevel.Warning;
                Trace.Listeners.Add(new TextWriterTraceListener(new System.IO.FileStream(logFilePath + "\\mbpDllCs.log", System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite), "tracer"));
                Trace.AutoFlush = true;
            }
            // Automatically Flushed when appending new line

            Trace.Write("\r\n*********************************************************************************\r\n");
            Trace.WriteLine(string.Format("{0}: Program Start", DateTime.Now));
            Version vers = Assembly.GetExecutingAssembly().GetName().Version; // must be done after 1st log initialization

            DateTime startDateTime = new DateTime(2000, 1, 1);
            startDateTime = startDateTime.AddDays(vers.Build);
            DateTime buildDateTime = startDateTime.AddSeconds(vers.Revision * 2);


            Trace.WriteLine(string.Format("{0} MBPDLL.MbpSocketConnector() 100 : build:{1}, build date:{2}", DateTime.Now, vers, buildDateTime));
            Trace.WriteLine(string.Format("{0} MBPDLL.MbpSocketConnector() 101 : Version {1}", DateTime.Now, this.Version));
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector() 110", DateTime.Now));

            _windowHandle = IntPtr.Zero;
            _filteredDataBuffer = new LinkedList<PointF>();
            _bufferLength = 10000; // Max bufferLength , can be temporaly or permanently changed with setBufferLength()

            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector() 999", DateTime.Now));
        }
        #endregion

        /// <summary>
        /// Finalizer that only calls Exit on sockets still connected; unlike DisconnectFromSocket,
        /// it leaves the event handlers attached.
        /// </summary>
        ~TcpIpClient()
        {
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.~MbpSocketConnector() : 000", DateTime.Now));
            if (_dataSocket != null && _dataSocket.IsConnected)
            {
                _dataSocket.Exit();
            }
            if (_commandSocket != null && _commandSocket.IsConnected)
            {
                _commandSocket.Exit();
            }
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.~MbpSocketConnector() : 999", DateTime.Now));
        }

        // ********************************************************************************
        private bool answerToBool(string answer)
        {
            // Accepts "true" in any letter case or exactly "1"; null and any other text give
            // false.
            return (answer != null && (answer.ToLower() == "true" || answer == "1"));
        }

        /// <summary>
        /// Sends &lt;tag/&gt; and returns the text between &lt;tag&gt; and &lt;/tag&gt; in the
        /// reply, or an empty string for a bare &lt;tag/&gt;. It returns null if the socket is
        /// missing or stopped, the send throws, or no reply is found in time.
        /// </summary>
        private string sendCommandAndWaitForAnswer(string tag)
        {
            TraceLog(string.Format("sendCommandAndWaitForAnswer 000", DateTime.Now));
            if (_commandSocket == null || _commandSocket.IsStopped)
            {
                TraceLog(string.Format("sendCommandAndWaitForAnswer 999 1 : no socket", DateTime.Now));
                return null;
            }
            // Set before the waiter thread starts, because that thread builds its search markers
            // from _waitingTag.
            _waitingTag = tag;
            // The waiter polls the text buffer that newCommandRecieved fills; it never reads the
            // socket itself.
            Thread t = new Thread(waitForCommandAnswer);
            t.Start();

                try
                {
                    _commandSocket.Send(_commandEncoding.GetBytes("<" + tag + "/>"));
                }
                catch (System.Exception )
                {
                    
                    TraceLog(string.Format("sendCommandAndWaitForAnswer 900 : EXCEPTION in send(). No answer", DateTime.Now));
                    // A failed send shuts both sockets down through Exit, then clears the shared
                    // wait state and returns null.
                    _dataSocket.Exit();
                    _commandSocket.Exit();
                    t.Join(_logLevel);
                    _waitingResult = null;
                    _waitingTag = null;
                    return null;
                }
                // Waits at most five seconds for the waiter, then returns whatever _waitingResult
                // holds and resets both shared fields for the next request.
                t.Join(5000);

            string result = _waitingResult;
            _waitingResult = null;
            _waitingTag = null;


            TraceLog(string.Format("sendCommandAndWaitForAnswer 999 :  answer:{1}", DateTime.Now, result));
            return result;
        }

        /// <summary>
        /// Polls every 100 ms for up to 10 s and stops early if the command socket is gone or
        /// stopped. On a match it stores the content in _waitingResult and removes the matched text
        /// from the buffer, leaving the text around it.
        /// </summary>
        private void waitForCommandAnswer()
        {

            TraceLog(string.Format("waitForAnswer 000 : {1}", DateTime.Now , _waitingTag));
            _waitingResult = null;
            int sleepTimeMs = 100;
            int timeoutMs = 10000;
            int totalWaitingTime = 0;

            while (true)
            {
                System.Threading.Thread.Sleep(sleepTimeMs);
                totalWaitingTime += sleepTimeMs;

                if (totalWaitingTime >= timeoutMs || _commandSocket == null ||_commandSocket.IsStopped)
                    break;
                string cmd = "<" + _waitingTag + ">";
                string cmd2 = "</" + _waitingTag + ">";
                string cmd3 = "<" + _waitingTag + "/>";
                lock (_cmdInBufLock)
                {
                // When both forms are present, the closing-tag form takes priority over the
                // self-closing one.
                if (_commandInputBuffer.Contains(cmd2) || _commandInputBuffer.Contains(cmd3))
                { // fin de la commande
                    if (_commandInputBuffer.Contains(cmd2))
                    {
                        TraceLog(string.Format("waitForAnswer 200"  , DateTime.Now));
                        // If the closing tag is present without its opening tag, the waiter gives
                        // up at once and the result stays null.
                        int ix = _commandInputBuffer.IndexOf(cmd); if (ix == -1) return;
                        int ix2 = _commandInputBuffer.IndexOf(cmd2); if (ix2 == -1) return;
                        // With a buffer of "<ver>1.2</ver>", ix is 0 and ix2 is 8, so Substring(5,
                        // 3) yields "1.2" and Remove(0, 14) deletes the whole element.
                        string rez = _commandInputBuffer.Substring(ix + cmd.Length, ix2 - (ix + cmd.Length));
                        _waitingResult = rez;
                        _commandInputBuffer = _commandInputBuffer.Remove(ix, ix2 - ix + cmd2.Length);
                        TraceLog(string.Format("waitForAnswer 999 9a"  , DateTime.Now));
                        return;
                    }
                    else if (_commandInputBuffer.Contains(cmd3))
                    {
                        TraceLog(string.Format("waitForAnswer 300"  , DateTime.Now));
                        int ix2 = _commandInputBuffer.IndexOf(cmd3);
                        // A bare <tag/> reply counts as an empty but non-null result, so callers
                        // can tell it apart from a timeout.
                        _waitingResult = "";
                        _commandInputBuffer = _commandInputBuffer.Remove(ix2, cmd3.Length);
                        TraceLog(string.Format("waitForAnswer 999 9b"  , DateTime.Now));
                        return;
                    }
                }
                }
            }
            // Reached only through the loop's break, with _waitingResult still null.
            TraceLog(string.Format("waitForAnswer 999 1 : no result"  , DateTime.Now));
        }

        // Public functions
        #region Public functions

        public PointF GetCurrentFilteredValueInBuffer()
        {
            // Returns the newest point without removing it, or a NaN pair when the buffer is
            // empty; callers must test with float.IsNaN, because NaN never compares equal.
            lock (_filteredBufferAccessLocker)
            {
                if (_filteredDataBuffer.Count > 0)
                {
                    return _filteredDataBuffer.Last.Value;
                }
                else
                {
                    return new PointF(float.NaN, float.NaN);
                }
            }
        }

        /// <summary>
        /// get all filtered values that still got in the filtereddatabuffer and clear the filteredDatabuffer afterwards
        /// </summary>
        public PointF[] GetAllFilteredValuesInBuffer()
        {
            PointF[] data = null;
            lock (_filteredBufferAccessLocker)
            {
                // Copies points oldest first, then empties the buffer inside the same lock, so no
                // point arriving in between is lost or returned twice.
                data = new PointF[_filteredDataBuffer.Count];
                int i = 0;
                foreach (PointF pt in _filteredDataBuffer) data[i++] = pt;
                _filteredDataBuffer.Clear();
            }
            return data;
        }

        /// <summary>
        /// Get only a selected number (nbOfValues) of filtered datapoints. After that remove this number of values from the filteredDatabuffer
        /// </summary>
        public PointF[] GetFilteredValuesInBuffer(int nbOfValues)
        {
            PointF[] data = null;
            lock (_filteredBufferAccessLocker)
            {
                // Takes at most nbOfValues from the oldest end: with 5 points buffered and 3
                // requested, the three oldest are returned and two remain. Zero gives an empty
                // array, and a negative count makes the array allocation throw.
                int iMax = Math.Min(_filteredDataBuffer.Count, nbOfValues);
                data = new PointF[iMax];
                for (int i = 0; i < iMax; i++)
                {
                    data[i] = _filteredDataBuffer.First.Value;
                    _filteredDataBuffer.RemoveFirst();
                }
            }
            return data;
        }

        /// <summary>
        /// get current count of filtered  values
        /// </summary>
        public int GetNumberOfFilteredValuesInBuffer()
        {
            lock (_filteredBufferAccessLocker)
            {
                return _filteredDataBuffer.Count;
            }
        }

        /// <summary>
        /// Lowering the limit trims the oldest points at once; raising it keeps the existing
        /// points.
        /// </summary>
        private void setBufferLength(int newBufferLength)
        {
            lock (_filteredBufferAccessLocker)
            {
                _bufferLength = newBufferLength;
                while (_filteredDataBuffer.Count > _bufferLength)
                {
                    _filteredDataBuffer.RemoveFirst();
                }
            }
        }

        #endregion

        // You must always call this function once after instancing the ConnectorClass

        #region Connect/Disconnect
        public int Connect(IntPtr windowHandle)
        { return Connect(windowHandle, 10000); }
        /// <summary>
        /// Ports come from registry values and fall back to the built-in test ports when a value is
        /// missing or not an integer; TryParse sets portNb to 0 on failure, which is why it is
        /// assigned again.
        /// </summary>
        public int Connect(IntPtr windowHandle, int maxBufferSize)
        {
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : Connect 000", DateTime.Now));
            _windowHandle = windowHandle;
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : Connect 010 : WindowHandle: {1} / logPath:{2} / waitTime: {3}", DateTime.Now, _windowHandle, _logFilePath, _waitForConnectTimeInMilliseconds));

            int errorCode = 0;
            int portNb = 21467; // default Test Port
            if (!int.TryParse(Auxiliary.GetRegistryValue("SOFTWARE\\Normefen\\Evdetia Pro\\CurrentVersion", "DataPort"), out portNb))
            {
                portNb = 21467; // default Test Port NB
            }
            // Handlers are attached before WaitForConnection is called, so any
            // ConnectionEstablished or data event raised from that point is seen.
            _dataSocket = new MtSocket2(MtSocket2.Type.Client, "localhost", portNb);
            _dataSocket.ConnectionEstablished += new EventHandler(inputDataConnectionEstablished);
            _dataSocket.NewDataReceived += new EventHandler<MtSocketEventArgs>(newInputDataRecieved);
            _dataSocket.SocketClosed += new EventHandler(inputDataConnectionClosed);
            _dataSocket.WaitForConnection();

            if (!int.TryParse(Auxiliary.GetRegistryValue("SOFTWARE\\Normefen\\Evdetia Pro\\CurrentVersion", "CommandPort"), out portNb) )
            {
                portNb = 21468; // Command Test Port
            }
            _commandSocket = new MtSocket2(MtSocket2.Type.Client, "localhost", portNb);
            _commandSocket.ConnectionEstablished += new EventHandler(commandConnectionEstablished);
            _commandSocket.NewDataReceived += new EventHandler<MtSocketEventArgs>(newCommandRecieved);
            _commandSocket.SocketClosed += new EventHandler(commandConnectionClosed);
            _commandSocket.WaitForConnection();

            // The buffer is cleared and resized after both sockets are set up, so any points that
            // arrived meanwhile are discarded; errorCode is never changed, so Connect returns 0
            // every time.
            _filteredDataBuffer.Clear();
            setBufferLength(maxBufferSize);
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : Connect 999 9 : errorCode = {1}", DateTime.Now, errorCode));
            return errorCode;
        }

        /// <summary>
        /// Raises DeviceRemoved only once both sockets are absent or disconnected; while the other
        /// link is up, this close is only logged.
        /// </summary>
        void inputDataConnectionClosed(object Sender, EventArgs e)
        {
            Trace.WriteLine (string.Format("{0}: Input data connection closed 000", DateTime.Now));
            if ( (_commandSocket == null || !_commandSocket.IsConnected) &&
                    (_dataSocket == null || !_dataSocket.IsConnected))
            {
                // nothing connected ...
                OnDeviceRemoved(null);
            }
        }

        void commandConnectionClosed(object Sender, EventArgs e)
        {
            Trace.WriteLine (string.Format("{0}: Command connection closed 000", DateTime.Now));
            if ((_commandSocket == null || !_commandSocket.IsConnected) &&
                    (_dataSocket == null || !_dataSocket.IsConnected))
            {
                // nothing connected ...
                OnDeviceRemoved(null);
            }
        }

        /// <summary>
        /// Raises DeviceArrived only if the other socket is connected too, so it is normally the
        /// second of the two connections to complete that triggers it.
        /// </summary>
        void inputDataConnectionEstablished(object Sender, EventArgs e)
        {
            Trace.WriteLine(string.Format("{0}: Input data connection established", DateTime.Now));
            if (_commandSocket != null && _commandSocket.IsConnected && _dataSocket != null && _dataSocket.IsConnected)
            {
                OnDeviceArrived(null);
            }
        }

        void commandConnectionEstablished(object Sender, EventArgs e)
        {
            TraceLog(string.Format("commandConnectionEstablished"));
            if (_commandSocket != null && _commandSocket.IsConnected && _dataSocket != null && _dataSocket.IsConnected)
            {
                OnDeviceArrived(null);
            }
        }



        /// <summary>
        /// Each sample is two 4-byte floats, X then Y, in machine byte order. A read can end
        /// inside a sample: its first bytes are kept and joined with the next read.
        /// </summary>
        private byte[] _dataRest = new byte[0];
        private void newInputDataRecieved(object sender, MtSocketEventArgs args)
        {
            int packetSize = 4;// 4 bytes per float
            byte[] data = new byte[_dataRest.Length + args.Data.Length];
            Buffer.BlockCopy(_dataRest, 0, data, 0, _dataRest.Length);
            Buffer.BlockCopy(args.Data, 0, data, _dataRest.Length, args.Data.Length);
            // Example: 3 carried-over bytes plus a 14-byte read make 17 bytes; 17 % 8 is 1, so
            // iMax is 16, two samples are decoded and the last byte waits in _dataRest.
            int iMax = data.Length - data.Length % (2 * packetSize);
            _dataRest = new byte[data.Length - iMax];
            Buffer.BlockCopy(data, iMax, _dataRest, 0, _dataRest.Length);
            int i = 0;

            while (i < iMax)
            {
                float valueX = BitConverter.ToSingle(data, i);
                i += packetSize;
                float valueY = BitConverter.ToSingle(data, i);
                i += packetSize;
                PointF pt = new PointF(valueX, valueY);

                // Each point is appended under the lock, and the oldest is dropped once the limit
                // is passed, so a full buffer holds the latest _bufferLength points.
                lock (_filteredBufferAccessLocker)
                {
                    _filteredDataBuffer.AddLast(pt);
                    // check bufferlength        
                    if (_filteredDataBuffer.Count > _bufferLength)
                        _filteredDataBuffer.RemoveFirst();
                }

                // Raised outside the buffer lock, once per decoded sample, so handlers do not hold
                // up threads reading the buffer.
                if (OnNewData != null)
                    OnNewData(this, new NewDataEventArgs(++_dataCounter, pt));
            }
        }

        /// <summary>
        /// réponses du server.
        /// Les tests, réponses sont envoyé ici
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void newCommandRecieved(object sender, MtSocketEventArgs args)
        {
            TraceLog(string.Format("newCommandReceived 000"  , DateTime.Now));
            // The whole parse runs under _cmdInBufLock and OnCommand handlers are invoked while it
            // is held, so the waiter thread cannot scan the buffer until they return.
            lock (_cmdInBufLock)
            {
            _commandInputBuffer += _commandEncoding.GetString(args.Data);

            string cmd = null;
            // Each pass tries the fixed tags in order, each only at the very start of the buffer
            // as the previous check left it, so "<start/><stop/>" is consumed in one pass. A pass
            // that removes nothing ends the loop, so an incomplete element, or text starting with
            // any other tag such as a reply awaited by waitForCommandAnswer, stays buffered.
            while (_commandInputBuffer.Length != 0)
            {
                int lengthBefore = _commandInputBuffer.Length;

                cmd = "<start/>";
                // analyse _commandInputBuffer
                if (_commandInputBuffer.StartsWith(cmd))
                { // start command
                    TraceLog(string.Format("newCommandReceived 100 : START"  , DateTime.Now));
                    _commandInputBuffer = _commandInputBuffer.Remove(0, cmd.Length);
                    if (OnCommand != null)
                        OnCommand.Invoke(this, new CommandEventArgs(CommandEventArgs.Type.Start, cmd));
                }
                cmd = "<stop/>";
                if (_commandInputBuffer.StartsWith(cmd))
                { // stop command
                    TraceLog(string.Format("newCommandReceived 120 : STOP"  , DateTime.Now));
                    _commandInputBuffer = _commandInputBuffer.Remove(0, cmd.Length);
                    if (OnCommand != null)
                        OnCommand.Invoke(this, new CommandEventArgs(CommandEventArgs.Type.Stop, cmd));
                }
                cmd = "<exit/>";
                if (_commandInputBuffer.StartsWith(cmd))
                { // exit command
                    TraceLog(string.Format("newCommandReceived 100 : EXIT", DateTime.Now));
                    _commandInputBuffer = _commandInputBuffer.Remove(0, cmd.Length);
                    if (OnCommand != null)
                        OnCommand.Invoke(this, new CommandEventArgs(CommandEventArgs.Type.Exit, cmd));
                }
                cmd = "<optionsToServer/>";
                if (_commandInputBuffer.StartsWith(cmd))
                {
                    TraceLog(string.Format("newCommandReceived 140 : options to Server", DateTime.Now));
                    _commandInputBuffer = _commandInputBuffer.Remove(0, cmd.Length);
                    if (OnCommand != null)
                        OnCommand.Invoke(this, new CommandEventArgs(CommandEventArgs.Type.OptionsToServer, cmd));
                }

                // An incoming <score/> is reported as ScoreToServer, with the tag itself as the
                // content.
                cmd = "<score/>";
                if (_commandInputBuffer.StartsWith(cmd))
                { // score command
                    TraceLog(string.Format("newCommandReceived 160 : score", DateTime.Now));
                    _commandInputBuffer = _commandInputBuffer.Remove(0, cmd.Length);
                    if (OnCommand != null)
                        OnCommand.Invoke(this, new CommandEventArgs(CommandEventArgs.Type.ScoreToServer, cmd));
                }

                // A complete options element at the start of the buffer is handed over as the
                // event content; commands that came in the same read stay for the next pass.
                if (_commandInputBuffer.StartsWith("<optionsToClient>") && _commandInputBuffer.Contains("</optionsToClient>"))
                {
                    TraceLog(string.Format("newCommandReceived 180 : options to client", DateTime.Now));

                    string cmd3 = "<optionsToClient>";
                    int ix = _commandInputBuffer.IndexOf(cmd3);
                    string cmd4 = "</optionsToClient>";
                    int ix2 = _commandInputBuffer.IndexOf(cmd4);
                    // Example: "<optionsToClient>a=1</optionsToClient>" yields the content "a=1",
                    // and the whole element is removed from the buffer.
                    string rez = _commandInputBuffer.Substring(ix + cmd3.Length, ix2 - (ix + cmd3.Length));
                    _commandInputBuffer = _commandInputBuffer.Remove(ix, ix2 - ix + cmd4.Length);
                    if (OnCommand != null)
                        OnCommand.Invoke(this, new CommandEventArgs(CommandEventArgs.Type.OptionsToClient, rez));
                }

                if (_commandInputBuffer.Length == lengthBefore)
                    break;
            }
            }
            TraceLog("newCommandReceived 999");
        }

        private void TraceLog(string msg)
        {
            // Timestamps use the invariant culture with millisecond precision, so the log format
            // does not change with the system culture.
            Trace.WriteLine(string.Format("{0} : TcpIpClient.{1}", DateTime.Now.ToString("HH:mm:ss.fff", ci), msg));
        }

        #region commands to server

        #region start/stop pour commande u client socket

        /// <summary>
        /// envoi un score (par exemple au leaderboard)
        /// </summary>
        /// <param name="score"></param>
        public void sendScore(int score)
        {
            // The score is sent as an element, so 42 becomes <score>42</score>. Like every send
            // method, this needs _commandSocket; after Disconnect sets it to null, the call throws
            // NullReferenceException.
            TraceLog(string.Format("sendScore 000 : {1}", DateTime.Now, score));
            // set option commande
            string cmd = string.Format("<score>{0}</score>", score);
            _commandSocket.Send(_commandEncoding.GetBytes(cmd));
        }

        /// <summary>
        /// Option Commande
        /// </summary>
        /// <param name="options"></param>
        public void sendOptions(string options)
        {
            TraceLog(string.Format("sendOptions 000"  , DateTime.Now));
            // set option commande
            string cmd = string.Format("<optionsToServer>{0}</optionsToServer>", options);
            // options is inserted between the optionsToServer tags exactly as given.
            _commandSocket.Send(_commandEncoding.GetBytes(cmd));
        }

        /// <summary>
        /// Stop Commande
        /// </summary>
        public void sendStopGame()
        {
            TraceLog(string.Format("sendStopGame 000"  , DateTime.Now));
            // Start, stop and confirm go out as self-closing tags, the same form
            // newCommandRecieved parses for incoming start and stop.
            string cmd = "<stop/>";
            _commandSocket.Send(_commandEncoding.GetBytes(cmd));
        }

        /// <summary>
        /// Start Commande
        /// </summary>
        public void sendStartGame()
        {
            TraceLog(string.Format("sendStartGame 000"  , DateTime.Now));
            string cmd = "<start/>";
            _commandSocket.Send(_commandEncoding.GetBytes(cmd));
        }

        public void sendConfirmation()
        {
            TraceLog(string.Format("sendConfirmation 000"  , DateTime.Now));
            string cmd = "<confirm/>";
            _commandSocket.Send(_commandEncoding.GetBytes(cmd));
        }

        #endregion



        #endregion



        // ********************************************************************************

        private void _mbpDevice_OnDeviceRemoved(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Event signifie que l'appareil a été retirée
        /// </summary>
        public event DeviceRemovedEventHandler DeviceRemoved;

        /// <summary>
        /// Event signifie que l'appoareil a été connecté
        /// </summary>
        public event DeviceArrivedEventHandler DeviceArrived;

        /// <summary>
        /// Event signifie que aucune donnée n'a été envoyée depuis 100 ms
        /// </summary>
        public event DataTimeOutEventHandler DataTimeOut;

        /// <summary>
        /// Garde l'EventClass pour le EventHandle, l'appel se fait du ExternWindow ou un autre window qui surveille le appareil
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDeviceRemoved(EventArgs e)
        {
            // The connection handlers pass null here, so DeviceRemoved and DeviceArrived
            // subscribers receive no event data and must not dereference e.
            if (DeviceRemoved != null)
            {
                DeviceRemoved(this, e);
            }
        }

        /// <summary>
        /// Garde l'EventClass pour le EventHandle, l'appel se fait du ExternWindow ou un autre window qui surveille le appareil
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDeviceArrived(EventArgs e)
        {
            if (DeviceArrived != null)
            {
                DeviceArrived(this, e);
            }
        }

        /// <summary>
        /// Garde l'EventClass pour le EventHandle, l'appel se fait du ExternWindow ou un autre window qui surveille le appareil
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDataTimeOut(EventArgs e)
        {
            if (DataTimeOut != null)
            {
                DataTimeOut(this, e);
            }
        }

        /// <summary>
        /// Disconnect all componeent of the .dll and clean up certain local vars 
        /// Must be called when app is closed
        /// </summary>
        public bool Disconnect()
        {
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : Disconnect 000", DateTime.Now));
            // Sockets are shut down before the point buffer is cleared, and Disconnect returns
            // true in every case.
            _windowHandle = IntPtr.Zero;
            DisconnectFromSocket();
            _filteredDataBuffer.Clear();
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : Disconnect 999", DateTime.Now));
            return true;
        }

        private bool DisconnectFromSocket()
        {
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : DisconnectFromSocket 000", DateTime.Now));
            if (_dataSocket != null)
            {
                Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : DisconnectFromSocket 010 : finalize", DateTime.Now));
                _dataSocket.Exit();
                // Removing handlers with new delegate instances works because delegates compare
                // equal by target and method; nulling the field afterwards makes IsDevicePresent
                // false and lets Connect create fresh sockets.
                _dataSocket.NewDataReceived -= new EventHandler<MtSocketEventArgs>(newInputDataRecieved);
                _dataSocket.SocketClosed -= new EventHandler(inputDataConnectionClosed);
                _dataSocket.ConnectionEstablished -= new EventHandler(inputDataConnectionEstablished);
                _dataSocket = null;
            }
            if (_commandSocket != null)
            {
                Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : DisconnectFromSocket 010 : finalize", DateTime.Now));
                _commandSocket.Exit();
                _commandSocket.NewDataReceived -= new EventHandler<MtSocketEventArgs>(newCommandRecieved);
                _commandSocket.SocketClosed -= new EventHandler(commandConnectionClosed);
                _commandSocket.ConnectionEstablished -= new EventHandler(commandConnectionEstablished);
                _commandSocket = null;
            }

            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : DisconnectFromSocket 100 : The connection to the MBP board has been disconnected!", DateTime.Now));
            Trace.WriteLineIf(_logLevel > 0, string.Format("{0} MBPDLL.MbpSocketConnector : DisconnectFromSocket 999", DateTime.Now));
            return true;
        }

        #endregion
    }
}
