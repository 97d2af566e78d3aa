/*
 * Keeps a polled connection to the native instrument client and turns its results into connection,
 * session and stream states, log messages and per-channel sample lists. The constructor
 * initializes the native library, and connectServer connects and starts a 10 ms timer. Each tick
 * runs checkForNewData, which reads the state poll, reacts to error codes or flag bits, rebuilds
 * channels from format records and appends new samples with timestamps. Callers read results
 * through getters that mostly drain or clear what they return, guarded by separate locks for the
 * channel list, the messages and each channel's samples. State changes raise
 * ConnectionStateChanged, and the finalizer disconnects and terminates.
 */
using Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Threading;
using System.Timers;

using Timer = System.Timers.Timer;


// =====================================================================================================================
// CLASS  WeldezoConnectionInstrument
// =====================================================================================================================
namespace DalteTix
{
    public class WeldezoConnectionInstrument
    {
        #region Constants

        /// <summary>
        /// Sixteen per second, giving a spacing of 1/16 = 0.0625 s.
        /// </summary>
        private const double ConnectionInstrumentSendingFrequency = 16.0;                                                     // [hz]
        private const double ConnectionInstrumentSendingTimeDiff = 1.0 / ConnectionInstrumentSendingFrequency;                 // [s]

        #endregion Constants


        #region Public Enumerations

        /// <summary>
        /// ErrorNone is an alias that shares the value of None.
        /// </summary>
        public enum ConnectionError
        {
            None,
            ErrorNone = None,

            ConnectFailed,
            DisconnectFailed,
            TerminateFailed,
            ConnectionLost
        }

        /// <summary>
        /// The numeric order None &lt; Initialized &lt; Connected matters, because checkForNewData
        /// treats anything below Connected as not connected. Each alias name shares the value of
        /// the member it equals.
        /// </summary>
        public enum TConnectionState { None, Initialized, Connected, ConnectionStateNone = None, ConnectionStateInitializing = Initialized }
        /// <summary>
        /// The alias members share values with None, Frozen, Paused and Running, so they compare
        /// equal to them.
        /// </summary>
        public enum TSessionState { None, Frozen, Paused, Running, Stopped, SessionStateNone = None, SessionStateMute = Frozen, SessionStatePause = Paused, SessionStateRun = Running }
        public enum TStreamState { None, Paused, Started, Resumed, StateClosed = Paused, StateOpen = Started, StateOpening = Resumed }

        #endregion Public Enumerations


        #region Private Data Members

        /// <summary>
        /// Set when the server reports a session in progress or paused, so the matching message is
        /// logged once instead of on every 10 ms tick. Cleared when a start or resume flag arrives.
        /// </summary>
        private bool _isPausedOrBlocked;
        /// <summary>
        /// Set when the channel list is rebuilt or cleared, and consumed by the
        /// MsgChannelNumberChanged getter.
        /// </summary>
        private bool _msgChannelNumberChanged;

        private TConnectionState _connectionState;
        private TSessionState _sessionState;
        private TStreamState _streamState;

        /// <summary>
        /// Guards _channelList. getReceivedSamples takes a channel's own sample lock while holding
        /// this one.
        /// </summary>
        private object _lockFormatList = new object();                                                                          // [hc9]
        private object _lockMessageList = new object();                                                                         // [hc9]
        /// <summary>
        /// Held for the duration of one timer tick so that ticks never overlap.
        /// </summary>
        private object _lockTick = new object();

        private WeldezoConnectionInstrumentChannelList _channelList = new WeldezoConnectionInstrumentChannelList();
        private List<string> _messageList = new List<string>();
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on thread-pool threads, so ticks can arrive in
        /// parallel and run off the caller's thread.
        /// </summary>
        private Timer _receivingRateTimer = new Timer();
        /// <summary>
        /// Year 1 marks the value as not yet set; handleNewState stamps it with the time of the
        /// first processed data.
        /// </summary>
        private DateTime _startDateTime = new DateTime(1, 1, 1);

        #endregion Private Data Members


        #region Public Class Methods

        public WeldezoConnectionInstrument()
        {
            Auxiliary.logPrintInit(10, false);
            // Initializes the native library. A failure only sets Error and logs a message; the
            // constructor does not throw.
            initialize();
        }

        ~WeldezoConnectionInstrument()
        {
            // Runs on the finalizer thread when the object is collected, disconnecting if still
            // connected and terminating the native library.
            finalize();
        }

        #endregion Public Class Methods


        #region Public Class Properties

        public bool IsConnected
        {
            get { return (ConnectionState == TConnectionState.Connected); }
        }

        public bool MsgChannelNumberChanged
        {
            // Read-once flag: the getter returns the pending value and clears it. A second read
            // returns false until the channel list changes again.
            get { bool result = _msgChannelNumberChanged; _msgChannelNumberChanged = false; return result; }
        }

        public bool MsgNewMessages
        {
            // True while logged lines wait to be drained by getNewMessages.
            get { return (_messageList.Count > 0); }
        }

        /// <summary>
        /// Holds the last failure; only a successful connectServer sets it back to None.
        /// </summary>
        public ConnectionError Error { get; private set; }

        /// <summary>
        /// Raised from the state setters. checkForNewData calls these setters on the timer's
        /// thread-pool thread, so handlers may run there.
        /// </summary>
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        public TConnectionState ConnectionState 
        {
            get { return _connectionState; }
            // Raises ConnectionStateChanged only when the value actually changes, passing a
            // snapshot of all three states taken after the update.
            private set
            {
                if (_connectionState != value)
                {
                    _connectionState = value;
                    OnStateChanged(new ConnectionStateChangedEventArgs(_connectionState, _sessionState, _streamState));
                }

                _connectionState = value;
            }
        }

        public TSessionState SessionState
        {
            get { return _sessionState; }
            private set
            {
                if (_sessionState != value)
                {
                    _sessionState = value;
                    OnStateChanged(new ConnectionStateChangedEventArgs(_connectionState, _sessionState, _streamState));
                }

                _sessionState = value;
            }
        }

        public TStreamState StreamState
        {
            get { return _streamState; }
            private set
            {
                if (_streamState != value)
                {
                    _streamState = value;
                    OnStateChanged(new ConnectionStateChangedEventArgs(_connectionState, _sessionState, _streamState));
                }

                _streamState = value;
            }
        }

        #endregion Public Class Properties


        #region  Public Class Methods for Connection

        /// <summary>
        /// Retries the native connect every 250 ms until it succeeds or 10 s have passed, roughly
        /// 40 attempts, blocking the calling thread meanwhile. On success it resets the stream
        /// state, session state and channel list, starts the 10 ms poll timer and only then reports
        /// Connected.
        /// </summary>
        public bool connectServer()
        {
            ViewMessage("WeldezoManager.connectServer 000");

            // Try to connect within 10 seconds
            DateTime startTime = DateTime.Now;
            ViewMessage(String.Format("WeldezoManager.connectServer 010 : Time {0:mm:ss,fff}", startTime));
            bool connectFailed = true;
            do
            {
                connectFailed = !ConnectionInstrumentClientDllWrapper.connect("127.0.0.1");
                double timeElapsed = DateTime.Now.Subtract(startTime).TotalSeconds;

                // The time check comes before the sleep, so an attempt that fails at, say, 10.1 s
                // ends the loop without a further wait.
                if (connectFailed && (timeElapsed >= 10.0))
                {
                    break;
                }

                if (connectFailed)
                {
                    System.Threading.Thread.Sleep(250);
                }

            } while (connectFailed);

            if (connectFailed)
            {
                Error = ConnectionError.ConnectFailed;
                ViewMessage("WeldezoManager.connectServer 999 1 : ERROR");
                return false;
            }

            ViewMessage(String.Format("WeldezoManager.connectServer 200 : Time {0:mm:ss,fff}", DateTime.Now));
            Error = ConnectionError.None;

            StreamState = TStreamState.None;
            SessionState = TSessionState.None;
            // Empties the channel list so that the next format or state flags rebuild it from
            // scratch.
            resetChannels();

            _receivingRateTimer.Interval = 10.0;
            // Removing before adding keeps exactly one subscription when connectServer runs again
            // after a lost connection; removing a handler that is not attached does nothing.
            _receivingRateTimer.Elapsed -= OnReceivingRateTimer;
            _receivingRateTimer.Elapsed += OnReceivingRateTimer;
            _receivingRateTimer.Start();

            // On a first connect the state stays Initialized until here, so ticks fired since the
            // timer started return at checkForNewData's guard.
            ConnectionState = TConnectionState.Connected;

            ViewMessage("WeldezoManager.connectServer 999");
            return true;
        }

        /// <summary>
        /// Clears stream and session state before the native disconnect. If the disconnect fails,
        /// ConnectionState stays Connected and Error becomes DisconnectFailed. The poll timer keeps
        /// running, but once the state is back at Initialized its ticks return at once.
        /// </summary>
        public bool disconnectServer()
        {
            ViewMessage("WeldezoManager.disconnectServer 000");

            StreamState = TStreamState.None;
            SessionState = TSessionState.None;

            if (!ConnectionInstrumentClientDllWrapper.disconnect())
            {
                ViewMessage("WeldezoManager.disconnectServer 999 1 : ERROR : disconnect failed");
                Error = ConnectionError.DisconnectFailed;
                return false;
            }
            ConnectionState = TConnectionState.Initialized;

            ViewMessage("WeldezoManager.disconnectServer 999");
            return true;
        }

        #endregion  Public Class Methods for Connection


        #region Public Class Methods for Channels

        /// <summary>
        /// Returns a copy of the channel's format and clears that channel's format-changed flag. An
        /// index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public CXC.ChannelFormat getChannelFormat(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].getFormat();
            }
        }

        /// <summary>
        /// Full formats use the stored _scaleMax, percentage gives 100 and boolean gives 1;
        /// anything else gives 0. The format reference is taken under the lock and read after it is
        /// released.
        /// </summary>
        public double getChannelScaleMax(int ixChannel)
        {
            CXC.ChannelFormat format;
            lock (_lockFormatList)
            {
                format = _channelList[ixChannel].Format;
            }
            double scaleMax = 0.0;
            switch (format._eType)
            {
                case CXC.Format.CXC_FORMAT_FULL:
                    scaleMax = (double)format._scaleMax;
                    break;

                case CXC.Format.CXC_FORMAT_PERCENTAGE:
                    scaleMax = 100.0;
                    break;

                case CXC.Format.CXC_FORMAT_BOOLEAN:
                    scaleMax = 1.0;
                    break;

                default:
                    scaleMax = 0.0;
                    break;
            }

            return scaleMax;
        }

        /// <summary>
        /// Only full formats have a nonzero lower bound; percentage, boolean and other types give
        /// 0.
        /// </summary>
        public double getChannelScaleMin(int ixChannel)
        {
            CXC.ChannelFormat format;
            lock (_lockFormatList)
            {
                format = _channelList[ixChannel].Format;
            }
            double scaleMin = 0.0;
            switch (format._eType)
            {
                case CXC.Format.CXC_FORMAT_FULL:
                    scaleMin = (double)format._scaleMin;
                    break;

                case CXC.Format.CXC_FORMAT_PERCENTAGE:
                    scaleMin = 0.0;
                    break;

                case CXC.Format.CXC_FORMAT_BOOLEAN:
                    scaleMin = 0.0;
                    break;

                default:
                    scaleMin = 0.0;
                    break;
            }

            return scaleMin;
        }

        public int getNbChannels()
        {
            lock (_lockFormatList)
            {
                return _channelList.Count;
            }
        }

        /// <summary>
        /// Drains the message queue: each line is returned once, by the first call after it was
        /// logged.
        /// </summary>
        public List<string> getNewMessages()
        {
            List<string> result = new List<string>();

            lock (_lockMessageList)
            {
                result.AddRange(_messageList);
                _messageList.Clear();
            }

            return result;
        }

        /// <summary>
        /// Drains the channel's received samples. The channel's sample lock is taken inside the
        /// format-list lock.
        /// </summary>
        public WELDEZO.WeldezoSampleList getReceivedSamples(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].getReceivedSamples();
            }
        }

        public bool isChannelEnabled(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].IsEnabled;
            }
        }

        public bool isChannelFormat_Bool(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].IsFormat_Bool;
            }
        }

        public bool isChannelFormat_Full(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].IsFormat_Full;
            }
        }

        public bool isChannelFormat_Percentage(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].IsFormat_Percentage;
            }
        }

        /// <summary>
        /// Does not clear the flag; only getChannelFormat does.
        /// </summary>
        public bool MsgChannelFormatChanged(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].MsgChannelFormatChanged;
            }
        }

        public bool MsgChannelNewSamples(int ixChannel)
        {
            lock (_lockFormatList)
            {
                return _channelList[ixChannel].hasNewSamples();
            }
        }

        #endregion Public Class Methods for Channels


        #region Private Class Methods

        /// <summary>
        /// Replaces every channel with a fresh one, dropping earlier formats, pending samples and
        /// timestamps, then raises the channel-number flag.
        /// </summary>
        private void changeNumberOfchannels(int nbChannels)
        {
            lock (_lockFormatList)
            {
                _channelList.Clear();
                for (int i = 0; i < nbChannels; i++)
                {
                    _channelList.Add(new WeldezoConnectionInstrumentChannel());
                }
            }

            _msgChannelNumberChanged = true;
        }

        /// <summary>
        /// Runs once per timer tick. A negative poll result is handled as an error code and ends
        /// the tick. A non-negative result is a flag mask whose bits are handled in a fixed order,
        /// with formats applied before new samples so that a resized channel list exists before
        /// data is fetched. For example, 0x84 (GOT_FORMAT and GOT_START) marks the stream Started
        /// and then reloads the formats.
        /// </summary>
        private void checkForNewData()
        {
            // Relies on the enum order: both None and Initialized stop the tick here.
            if (ConnectionState < TConnectionState.Connected)
            {
                return;
            }

            List<CXC.ChannelState> channelStates = new List<CXC.ChannelState>();
            int result = ConnectionInstrumentClientDllWrapper.getStates(ref channelStates);
            if (result < 0)
            {
                switch ((CXC.Result)result)
                {
                    case CXC.Result.CXC_E_CONNECTION_LOST:
                        ViewMessage("*** Lost connection to server.");
                        Error = ConnectionError.ConnectionLost;
                        // Reconnects straight from the timer callback. connectServer blocks for up
                        // to about 10 s; ticks that come meanwhile return at once, since
                        // OnReceivingRateTimer lets one check run at a time.
                        if (connectServer())
                        {
                            ViewMessage("*** Yeah!. Found connection to server again...");
                        }
                        else
                        {
                            // After a failed reconnect the state drops to Initialized, so later
                            // ticks stop at the guard and no tick attempts another reconnect.
                            StreamState = TStreamState.None;
                            SessionState = TSessionState.None;
                            ConnectionState = TConnectionState.Initialized;
                        }
                        break;

                    case CXC.Result.CXC_E_SESS_IN_PROGRESS:
                        if (!_isPausedOrBlocked)
                        {
                            ViewMessage("*** Session already in progress." + Environment.NewLine + "Waiting for proper session start.");
                            _isPausedOrBlocked = true;
                        }
                        break;

                    case CXC.Result.CXC_E_SESS_PAUSED:
                        if (!_isPausedOrBlocked)
                        {
                            ViewMessage("Stream PAUSED.");
                            StreamState = TStreamState.Paused;
                            _isPausedOrBlocked = true;
                        }
                        break;

                    // These codes are ignored, and the next tick polls again.
                    case CXC.Result.CXC_E_ERROR:
                    case CXC.Result.CXC_E_NOT_CONNECTED:
                    case CXC.Result.CXC_E_NOT_INITIALIZED:
                        break;

                    case CXC.Result.CXC_S_PENDING:
                    default:
                        break;
                }
                return;
            }

            // Each flag is tested on its own, so one result can trigger several of these blocks in
            // a single tick.
            if ((result & (int)CXC.Constants.CXC_GOT_START) != 0)
            {
                ViewMessage("CI: Stream STARTED.");
                _isPausedOrBlocked = false;
                StreamState = TStreamState.Started;
            }
            if ((result & (int)CXC.Constants.CXC_GOT_RESUME) != 0)
            {
                ViewMessage("CI: Stream RESUMED.");
                _isPausedOrBlocked = false;
                StreamState = TStreamState.Resumed;
            }
            if ((result & (int)CXC.Constants.CXC_GOT_CLIENTID) != 0)
            {
                int clientId = ConnectionInstrumentClientDllWrapper.getClientId();
                ViewMessage($@"CI: Client ID is {clientId}.");
            }
            if ((result & (int)CXC.Constants.CXC_GOT_SESSION_MODE) != 0)
            {
                CXC.SessionMode sessionMode = ConnectionInstrumentClientDllWrapper.getSessionMode();
                ViewMessage($@"CI: Session Mode is {sessionMode}.");
            }
            if ((result & (int)CXC.Constants.CXC_GOT_SESSION_STATE) != 0)
            {
                CXC.SessionsState sessionState = ConnectionInstrumentClientDllWrapper.getSessionState();
                // Mapped by name because CXC.SessionsState and TSessionState number their members
                // differently. A value outside the listed cases leaves SessionState unchanged.
                switch (sessionState)
                {
                    case CXC.SessionsState.UNKNOWN:
                        SessionState = TSessionState.None;
                        break;
                    case CXC.SessionsState.FROZEN:
                        SessionState = TSessionState.Frozen;
                        break;
                    case CXC.SessionsState.PAUSED:
                        SessionState = TSessionState.Paused;
                        break;
                    case CXC.SessionsState.RUNNING:
                        SessionState = TSessionState.Running;
                        break;
                    case CXC.SessionsState.STOPPED:
                        SessionState = TSessionState.Stopped;
                        break;
                }
                 
                ViewMessage($@"CI: Session State is {sessionState}");
            }
            if ((result & (int)CXC.Constants.CXC_GOT_FORMAT) != 0)
            {
                ViewMessage($@"CI: Session Format");
                handleFormat();
            }
            if ((result & (int)CXC.Constants.CXC_GOT_NEW_STATE) != 0)
            {
                handleNewState(channelStates);
            }
        }

        /// <summary>
        /// Disconnects if connected, then terminates the native library. A failed disconnect
        /// returns false before terminate is called; on success the state ends at None.
        /// </summary>
        private bool finalize()
        {
            ViewMessage("WeldezoManager.finalize 000");

            if (IsConnected && !disconnectServer())
            {
                ViewMessage("WeldezoManager.finalize 999 1");
                return false;
            }

            if (!ConnectionInstrumentClientDllWrapper.terminate())
            {
                Error = ConnectionError.TerminateFailed;
                ViewMessage("WeldezoManager.finalize 999 2");
                return false;
            }

            ConnectionState = TConnectionState.None;

            ViewMessage("WeldezoManager.finalize 999 9");
            return true;
        }

        /// <summary>
        /// When the native call yields no records the count is zero, so the channel list is
        /// emptied. When the count changes the list is rebuilt first, and then each channel takes
        /// its matching format record by index.
        /// </summary>
        private void handleFormat()
        {
            List<CXC.ChannelFormat> formatList = new List<CXC.ChannelFormat>();
            ConnectionInstrumentClientDllWrapper.getFormats(ref formatList);

            if (formatList.Count != _channelList.Count)
            {
                ViewMessage($@"handleFormat 010 : No. of channels changed : {_channelList.Count} -> {formatList.Count}");
                changeNumberOfchannels(formatList.Count);
            }

            for (int ixChannel = 0; ixChannel < formatList.Count; ixChannel++)
            {
                _channelList[ixChannel].initChannel(formatList[ixChannel]);
            }
        }

        /// <summary>
        /// Stores each channel's new state and, for channels with a nonzero span, fetches the
        /// pending samples and appends them with timestamps. A failed fetch clears the span and
        /// skips the channel; a count mismatch is only logged, and those samples are still
        /// considered for adding.
        /// </summary>
        private void handleNewState(List<CXC.ChannelState> channelStateList)
        {
            // Handle Channel
            if (channelStateList.Count != _channelList.Count)
            {
                ViewMessage($"handleNewState 010 : No. of channels changed : {_channelList.Count} -> {channelStateList.Count}");
                changeNumberOfchannels(channelStateList.Count);
            }

            for (int ixChannel = 0; ixChannel < channelStateList.Count; ixChannel++)
            {
                _channelList[ixChannel]._state = channelStateList[ixChannel];

                if (_channelList[ixChannel]._state._nbSpan == 0)
                {
                    continue;
                }

                // Handle data
                float[] buffer = null;
                int nbRead = 0; int nbLost = 0;
                if (ConnectionInstrumentClientDllWrapper.getActionData(ixChannel, out buffer, ref nbRead, ref nbLost))
                {
                    // Logs when samples were lost or when read plus lost differs from the span;
                    // for example, span 16, read 12 and lost 2 logs a miss of 2.
                    if ((nbLost > 0) || ((nbRead + nbLost) != _channelList[ixChannel]._state._nbSpan))
                    {
                        ViewMessage($"Channel {ixChannel}: span {_channelList[ixChannel]._state._nbSpan}, lost {nbLost}, read {nbRead}, miss {_channelList[ixChannel]._state._nbSpan - nbLost - nbRead}");
                    }
                    else
                    {
                        float v = 0;
                        float min = 0, max = 0;
                        for (int i = 0; i < nbRead; i++)
                        {
                            v = buffer[i];
                            if (i == 0 || v < min) min = v;
                            if (i == 0 || v > max) max = v;
                        }
                    }
                }
                else
                {
                    ViewMessage($"Action {ixChannel}: error reading the action data array");
                    _channelList[ixChannel]._state._nbSpan = 0;
                    continue;
                }

                // DateTime(1,1,1) has Year 1, so this stamps the start time once, at the first
                // processed span.
                if (_startDateTime.Year == 1)
                {
                    _startDateTime = DateTime.Now;
                }

                // valueTimeOut becomes true if any value differs from 1, and valueTimeOut2 if any
                // value differs from 200. A span is therefore dropped when every value is 1 or
                // every value is 200: [1,1,1] and [200,200] are dropped, while [1,200] and [0.5]
                // are kept. An empty buffer adds nothing.
                bool valueTimeOut = false;
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] != 1)
                    {
                        valueTimeOut = true;
                        break;
                    }

                }

                bool valueTimeOut2 = false;
                if (valueTimeOut)
                {
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        if (buffer[i] != 200)
                        {
                            valueTimeOut2 = true;
                            break;
                        }
                    }
                }

                if (valueTimeOut && valueTimeOut2)
                {
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        // The float converts to double, so this calls the timestamping overload of
                        // addSample.
                        _channelList[ixChannel].addSample(buffer[i]);
                    }
                }

                // Marks the span as consumed in the stored state object.
                _channelList[ixChannel]._state._nbSpan = 0;
            }
        }

        /// <summary>
        /// Starts all three states at None, then initializes the native library. A failure is
        /// recorded as ConnectFailed and leaves the state at None.
        /// </summary>
        private bool initialize()
        {
            ViewMessage("WeldezoManager.initialize 000");

            ConnectionState = TConnectionState.None;
            StreamState = TStreamState.None;
            SessionState = TSessionState.None;

            if (!ConnectionInstrumentClientDllWrapper.initialize())
            {
                Error = ConnectionError.ConnectFailed;
                ViewMessage("WeldezoConnectionInstrument.initialize 999 1 : ERROR");
                return false;
            }
            ConnectionState = TConnectionState.Initialized;

            ViewMessage("WeldezoManager.initialize 999 9");
            return true;
        }

        private void OnReceivingRateTimer(object sender, ElapsedEventArgs e)
        {
            // TryEnter does not wait, so a tick that arrives while the previous one, or a
            // reconnect inside it, is still running is skipped.
            if (!Monitor.TryEnter(_lockTick))
            {
                return;
            }
            try
            {
                checkForNewData();
            }
            finally
            {
                // Released in finally so that an exception in checkForNewData cannot lock out
                // later ticks.
                Monitor.Exit(_lockTick);
            }
        }

        private void resetChannels()
        {
            lock (_lockFormatList)
            {
                // Raises the channel-number flag only if there were channels to remove.
                _msgChannelNumberChanged = _channelList.Count != 0;
                _channelList.Clear();
            }
        }
        
        /// <summary>
        /// With new_Line false the text is appended to the last logged line. That needs at least
        /// one entry; on an empty list, indexing at Count - 1 throws.
        /// </summary>
        private void ViewMessage(String text, bool new_Line)
        {
            lock (_lockMessageList)
            {
                if (new_Line)
                {
                    _messageList.Add(text);
                }
                else
                {
                    _messageList[_messageList.Count - 1] += text;
                }
            }
        }

        private void ViewMessage(String text)
        {
            ViewMessage(text, true);
        }

        /// <summary>
        /// Invokes the handlers synchronously on the calling thread; with no subscribers nothing
        /// happens.
        /// </summary>
        private void OnStateChanged(ConnectionStateChangedEventArgs e)
        {
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(this, e);
            }
        }

        #endregion Private Class Methods


        #region Public Classes

        /// <summary>
        /// Carries a snapshot of all three states, taken when one of them changed.
        /// </summary>
        public class ConnectionStateChangedEventArgs
        {
            public ConnectionStateChangedEventArgs(TConnectionState connectionState, TSessionState sessionState, TStreamState streamState)
            {
                ConnectionState = connectionState;
                SessionState = sessionState;
                StreamState = streamState;
            }

            public TConnectionState ConnectionState { get; private set; }

            public TSessionState SessionState { get; private set; }

            public TStreamState StreamState { get; private set; }
        }

        #endregion Public Classes
    }

    #region WeldezoConnectionInstrumentChannel

    // =================================================================================================================
    // CLASS  WeldezoConnectionInstrumentChannel
    // =================================================================================================================
    public class WeldezoConnectionInstrumentChannel
    {
        #region Private Data Members

        /// <summary>
        /// Timestamp of the last appended sample in seconds. It starts at 0 and grows by
        /// _sampleRate with each sample.
        /// </summary>
        private double _lastTime;
        private object _lockSampleList = new object();                                                                  // [hc9]

        // Don't like it.
        public CXC.ChannelState _state;

        /// <summary>
        /// Holds the object passed to initChannel: getFormat hands out a copy, while the Format
        /// property returns this object itself.
        /// </summary>
        private CXC.ChannelFormat _format;
        private bool _msgChannelFormatChanged;

        private double _sampleFrequency;                                                                                // [Hz]
        /// <summary>
        /// Seconds between samples, equal to 1 / _sampleFrequency. It stays 0 until initChannel
        /// sees a nonzero change mask, and samples added before then all carry the same time.
        /// </summary>
        private double _sampleRate;                                                                                     // [s]

        private WELDEZO.WeldezoSampleList _receivedSampleList = new WELDEZO.WeldezoSampleList();

        #endregion Private Data Members


        #region Private Class Methods

        internal void addSample(WELDEZO.WeldezoSample sample)
        {
            lock (_lockSampleList)
            {
                _receivedSampleList.Add(sample);
            }
        }

        /// <summary>
        /// Stamps each sample one interval after the previous one; at 16 Hz the first two samples
        /// get 0.0625 s and 0.125 s.
        /// </summary>
        internal void addSample(double sampleValue)
        {
            _lastTime += _sampleRate;
            addSample(new WELDEZO.WeldezoSample(_lastTime, sampleValue));
        }

        #endregion Private Class Methods


        #region Public Class Properties

        public CXC.ChannelFormat Format
        {
            get { return _format; }
        }

        /// <summary>
        /// This and the other format properties need initChannel to have run first, since _format
        /// is null until then.
        /// </summary>
        public bool IsEnabled
        {
            get { return _format._eType != CXC.Format.CXC_FORMAT_NONE; }
        }

        public bool IsFormat_Bool
        {
            get { return _format._eType == CXC.Format.CXC_FORMAT_BOOLEAN; }
        }

        public bool IsFormat_Full
        {
            get { return _format._eType == CXC.Format.CXC_FORMAT_FULL; }
        }

        public bool IsFormat_Percentage
        {
            get { return _format._eType == CXC.Format.CXC_FORMAT_PERCENTAGE; }
        }

        public bool MsgChannelFormatChanged
        {
            get { return _msgChannelFormatChanged; }
        }

        #endregion Public Class Properties


        #region Public Class Methods

        /// <summary>
        /// Returns a copy so callers cannot alter the stored format, and clears the format-changed
        /// flag.
        /// </summary>
        internal CXC.ChannelFormat getFormat()
        {
            CXC.ChannelFormat result = new CXC.ChannelFormat(_format);
            _msgChannelFormatChanged = false;
            return result;
        }

        internal WELDEZO.WeldezoSampleList getReceivedSamples()
        {
            WELDEZO.WeldezoSampleList result = new WELDEZO.WeldezoSampleList();

            lock (_lockSampleList)
            {
                result.AddRange(_receivedSampleList);
                _receivedSampleList.Clear();
            }

            return result;
        }

        internal bool hasNewSamples()
        {
            lock (_lockSampleList)
            {
                return _receivedSampleList.Count > 0;
            }
        }

        /// <summary>
        /// Stores the format object itself and always raises the format-changed flag. The sample
        /// rate is recomputed only when the change mask is nonzero, and the mask is then cleared on
        /// the stored object. Boolean channels get 16 Hz (0.0625 s), the other known types 128 Hz
        /// (0.0078125 s), and an unknown type throws.
        /// </summary>
        internal void initChannel(CXC.ChannelFormat channelFormat)
        {
            _format = channelFormat;
            _msgChannelFormatChanged = true;

            if (_format._maskChanged != 0)
            {
                switch (_format._eType)
                {
                    case CXC.Format.CXC_FORMAT_FULL:
                        _sampleFrequency = 128;
                        break;

                    case CXC.Format.CXC_FORMAT_PERCENTAGE:
                        _sampleFrequency = 128;
                        break;

                    case CXC.Format.CXC_FORMAT_NONE:
                        _sampleFrequency = 128;
                        Trace.WriteLine("WeldezoConnectionInstrument.initChannel 100 : WARNING : channel format = CXC_FORMAT_NONE !!!");
                        break;

                    case CXC.Format.CXC_FORMAT_BOOLEAN:
                        _sampleFrequency = 16;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(channelFormat));
                }
                _sampleRate = 1.0 / _sampleFrequency;

                _format._maskChanged = 0;
            }
        }

        /// <summary>
        /// Does the same as assigning the public _state field directly.
        /// </summary>
        internal void setState(CXC.ChannelState state)
        {
            _state = state;
        }

        #endregion Public Class Methods
    }  // WeldezoConnectionInstrumentChannel

    #endregion WeldezoConnectionInstrumentChannel


    #region WeldezoConnectionInstrumentChannelList

    // =================================================================================================================
    // CLASS  WeldezoConnectionInstrumentChannelList
    // =================================================================================================================
    public class WeldezoConnectionInstrumentChannelList : List<WeldezoConnectionInstrumentChannel>
    {
    }

    #endregion WeldezoConnectionInstrumentChannelList
}
