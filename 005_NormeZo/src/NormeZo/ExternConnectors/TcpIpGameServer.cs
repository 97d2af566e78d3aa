/*
 * Serves one client over two TCP server sockets: the command socket carries UTF-8 text framed as
 * tags such as <start/> and <stop/>, and the data socket carries raw pairs of floats. Initialize
 * creates both sockets and waits for connections. Incoming command text is appended to a buffer
 * guarded by _cmdInBufLock, where commandReceived consumes start and stop tags and raises
 * OnCommand. Request and answer calls set _waitingTag, send <command/>, and let a helper thread
 * poll the same buffer for the reply for up to two seconds; meanwhile commandReceived leaves the
 * buffer alone. A send failure tears both sockets down through finalize.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;

using Helper;

namespace NormeZo.ExternConnectors
{
    /// <summary>
    /// This is the counterpart to our C#-Wrapper for the NormeZo game API.
    /// It should never be instantiated the only way how it should be used is for guarding the tcp-ip port!
    /// It will open a socket and accept only one tcp-ip-connection from the mbp-game-wrapper-dll.
    /// The exchange of commands and options is build in text-messages, while the data is transfered as binary, because of efficiency.     
    /// All problems with is connection will result in a disconnect...
    /// </summary>
    internal class TcpIpGameServer
    {
        public delegate void CommandEventHandler(object sender, CommandEventArgs args);
        /// <summary>
        /// Raised from commandReceived for START and STOP while _cmdInBufLock is held, so a handler
        /// runs inside that lock.
        /// </summary>
        public CommandEventHandler OnCommand;

        /// <summary>
        /// Used only for sending; anything received on it throws in newDataReceived.
        /// </summary>
        private MtSocket2 _dataSocket;
        private MtSocket2 _commandSocket;

        /// <summary>
        /// Only the data port is kept here; the command port is passed straight to its socket.
        /// </summary>
        private string _hostIP;
        private int _portNumber;

        private CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;

        private Encoding _commandEncoding = Encoding.UTF8;

        /// <summary>
        /// Each coordinate in a data packet takes four bytes, so a packet is eight bytes.
        /// </summary>
        private const Int32 DataItemLength = 4 /*float type is 4 bytes long*/;

        /// <summary>
        /// Both sockets must exist and report a connection; sendData drops samples while this is
        /// false.
        /// </summary>
        public bool IsConnected => _dataSocket != null && _commandSocket != null && _dataSocket.IsConnected && _commandSocket.IsConnected;


        /// <summary>
        /// If the command was stop, this value is set to true
        /// When a new start is called it is set to false
        /// </summary>
        public bool IsStoppedInGame { get; private set; }

        /// <summary>
        /// Set true when the client sends &lt;start/&gt;; cleared on &lt;stop/&gt;, by sendStop and
        /// by finalize.
        /// </summary>
        public bool IsStartedByGame { get; private set; }

        /// <summary>
        /// Guards _commandInputBuffer, which is shared by the socket receive handler and the
        /// waitForCommandAnswer thread.
        /// </summary>
        readonly private object _cmdInBufLock = new object();
        private volatile string _commandInputBuffer = "";
        /// <summary>
        /// A non-null value means a request is outstanding and names the tag its reply must carry.
        /// </summary>
        private volatile string _waitingTag;
        /// <summary>
        /// Null means no reply yet (or a timeout); an empty string means the reply was a
        /// self-closing tag.
        /// </summary>
        private volatile string _waitingResult;

        /// <summary>
        /// Reused for every sendData call: x goes in bytes 0 to 3, y in bytes 4 to 7.
        /// </summary>
        private byte[] _sendBuffer = new byte[DataItemLength * 2];

        public TcpIpGameServer()
        {
        }

        /// <summary>
        /// The finalizer closes both sockets through finalize.
        /// </summary>
        ~TcpIpGameServer()
        {
            finalize();
        }


        /// <summary>
        /// The data socket is created and set waiting before the command socket. Both bind to the
        /// same host and stay waiting until the client connects.
        /// </summary>
        public void Initialize(string hostIP, int dataPortNumber, int commandPortNumber)
        {
            _hostIP = hostIP;
            _portNumber = dataPortNumber;

            _dataSocket = new MtSocket2(MtSocket2.Type.TCPIP_SERVER, hostIP, dataPortNumber);
            _dataSocket.NewDataReceived += newDataReceived;
            _dataSocket.SocketClosed += dataSocketClosed;
            _dataSocket.ConnectionEstablished += dataConnectionEstablished;
            _dataSocket.WaitForConnection();

            _commandSocket = new MtSocket2(MtSocket2.Type.TCPIP_SERVER, hostIP, commandPortNumber);
            _commandSocket.NewDataReceived += commandReceived;
            _commandSocket.SocketClosed += commandSocketClosed;
            _commandSocket.ConnectionEstablished += commandConnectionEstablished;
            _commandSocket.WaitForConnection();
        }

        /// <summary>
        /// Exits and clears both sockets. A second call only clears IsStartedByGame, because both
        /// fields are then null. Afterwards IsConnected is false and request calls return null
        /// without sending.
        /// </summary>
        public void finalize()
        {
            IsStartedByGame = false;

            if (_dataSocket != null)
            {
                _dataSocket.Exit();
                _dataSocket = null;
            }
            if (_commandSocket != null)
            {
                _commandSocket.Exit();
                _commandSocket = null;
            }
        }

        void TraceLog(string msg)
        {
            Trace.WriteLine(string.Format("{0} : TcpIpGameServer.{1}", DateTime.Now.ToString("HH:mm:ss.fff", ci), msg));
        }


        /// <summary>
        /// Wraps the options in &lt;optionsToClient&gt; tags. Unlike the other send methods, this
        /// one rethrows after tearing the sockets down.
        /// </summary>
        public void sendOptions(string options)
        {
            TraceLog(string.Format("sendOptions 000", DateTime.Now));
            var xmlOptions = _commandEncoding.GetBytes($"<optionsToClient>{options}</optionsToClient>");
            try
            {
                _commandSocket.Send(xmlOptions);
            }
            catch (Exception ex)
            {
                finalize();
                throw ex;
            }
        }

        /// <summary>
        /// Clears IsStoppedInGame before sending, so a sendStop that follows is not skipped. A send
        /// failure closes the sockets and is not reported to the caller.
        /// </summary>
        public void sendStart()
        {
            TraceLog(string.Format("sendStart 000", DateTime.Now));
            IsStoppedInGame = false;
            try
            {
                _commandSocket.Send(_commandEncoding.GetBytes("<start/>"));
            }
            catch (Exception)
            {
                finalize();
            }
        }

        /// <summary>
        /// Returns true once the client answers with &lt;confirm/&gt; or a
        /// &lt;confirm&gt;…&lt;/confirm&gt; pair within about two seconds. It returns false on
        /// timeout or when the command socket is gone.
        /// </summary>
        public bool sendStartAndWaitForConfirmation()
        {
            TraceLog("sendStartAndWaitForConfirmation 000");
            IsStoppedInGame = false;
            var answer = sendCommandAndWaitForAnswer("start", "confirm");
            bool b = answer != null;
            TraceLog(string.Format("sendStartAndWaitForConfirmation 999 : success {0}", b));
            return b;
        }

        public  bool sendStopAndWaitForConfirmation()
        {
            TraceLog("sendStopAndWaitForConfirmation 000");
            IsStoppedInGame = false;
            var answer = sendCommandAndWaitForAnswer("stop", "confirm");
            bool b = answer != null;
            TraceLog(string.Format("sendStopAndWaitForConfirmation 999 : success {0}", b));
            return b;
        }

        /// <summary>
        /// Skipped when the client itself already sent &lt;stop/&gt;. IsStartedByGame is cleared
        /// even if the send failed.
        /// </summary>
        public void sendStop()
        {
            TraceLog(string.Format("sendStop 000", DateTime.Now));
            if (IsStoppedInGame)
            {
                TraceLog(string.Format("sendStop 999 1 : already stopped in game", DateTime.Now));
                return;
            }

            try
            {
                _commandSocket.Send(_commandEncoding.GetBytes("<stop/>"));
            }
            catch (Exception)
            {
                finalize();
            }
            IsStartedByGame = false;
            TraceLog(string.Format("sendStop 999", DateTime.Now));
        }


        public void sendExit()
        {
            TraceLog(string.Format("sendExit 000", DateTime.Now));

            try
            {
                _commandSocket.Send(_commandEncoding.GetBytes("<exit/>"));
            }
            catch (Exception)
            {
                finalize();
            }
        }

        /// <summary>
        /// Each float is converted in the machine's byte order and copied into the shared
        /// eight-byte buffer. On a send error the data handler is unhooked and both sockets are
        /// closed.
        /// </summary>
        public void sendData(float x, float y)
        {
            if (IsConnected)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(x), 0, _sendBuffer, 0, DataItemLength);
                Buffer.BlockCopy(BitConverter.GetBytes(y), 0, _sendBuffer, DataItemLength, DataItemLength);

                try
                {
                    _dataSocket.Send(_sendBuffer);
                }
                catch (Exception)
                {
                    stopSendingData();
                    finalize();
                }
            }
        }

        /// <summary>
        /// Sends &lt;score/&gt; and parses the text between &lt;score&gt; and &lt;/score&gt;; for
        /// example "&lt;score&gt;42&lt;/score&gt;" gives 42. On timeout the answer is null and
        /// int.Parse throws.
        /// </summary>
        public int getCurrentPlayerScore()
        {
            TraceLog(string.Format("getCurrentPlayerScore 000", DateTime.Now));
            const string command = "score";
            string answer = sendCommandAndWaitForAnswer(command);
            TraceLog(string.Format("getCurrentPlayerScore 990"));
            return int.Parse(answer);
        }

        /// <summary>
        /// Returns the text between &lt;optionsToServer&gt; tags. It returns "" for a self-closing
        /// reply and null on timeout.
        /// </summary>
        public string getOptions()
        {
            TraceLog(string.Format("getOptions 000", DateTime.Now));
            const string command = "optionsToServer";
            string options = sendCommandAndWaitForAnswer(command);
            TraceLog("getOptions 990");
            return options;
        }

        /// <summary>
        /// The client is never expected to send on the data socket, so any data there throws.
        /// </summary>
        private void newDataReceived(object sender, MtSocketEventArgs e)
        {
            TraceLog(string.Format("newDataReceived 000 : should never happen!!!", DateTime.Now));
            throw new InvalidOperationException();
        }

        private void commandReceived(object sender, MtSocketEventArgs e)
        {
            TraceLog(string.Format("commandReceived 000", DateTime.Now));
            // One received chunk may hold part of a tag or several tags, so it is added to the
            // buffer rather than parsed alone.
            string cmd = _commandEncoding.GetString(e.Data);
            TraceLog(string.Format("commandReceived 005 : received: ***{1}***", DateTime.Now, cmd));

            lock (_cmdInBufLock)
            {
            _commandInputBuffer += cmd;

            while (_commandInputBuffer.Length > 0)
            {
                // While a request waits, the buffer belongs to waitForCommandAnswer. Leftover text
                // here is only looked at again when the next chunk arrives.
                if (_waitingTag != null)
                {
                    TraceLog(string.Format("commandReceived 999 8"));
                    return;
                }

                bool handled = false;

                // Start and stop are both tested in one pass, so "<start/><stop/>" is fully
                // handled in a single loop turn.
                string xmlCmd = "<start/>";
                if (_commandInputBuffer.StartsWith(xmlCmd))
                {
                    TraceLog(string.Format("commandReceived 090 : START", DateTime.Now));
                    IsStartedByGame = true;
                    IsStoppedInGame = false;

                    _commandInputBuffer = _commandInputBuffer.Remove(0, xmlCmd.Length);
                    handled = true;
                    if (OnCommand != null)
                    {
                        OnCommand(this, new CommandEventArgs(CommandEventArgs.Type.START, xmlCmd));
                    }
                }

                xmlCmd = "<stop/>";
                if (_commandInputBuffer.StartsWith(xmlCmd))
                {
                    TraceLog(string.Format("commandReceived 100 : STOP", DateTime.Now));
                    IsStartedByGame = false;
                    _commandInputBuffer = _commandInputBuffer.Remove(0, xmlCmd.Length);
                    IsStoppedInGame = true;
                    handled = true;
                    if (OnCommand != null)
                    {
                        OnCommand(this, new CommandEventArgs(CommandEventArgs.Type.STOP, xmlCmd));
                    }
                }

                // Text in front of a later start or stop tag is dropped. Otherwise it stays in the
                // buffer. This includes a partial tag or an unknown tag.
                if (!handled)
                {
                    int posStartTag = _commandInputBuffer.IndexOf("<start/>");
                    int posStopTag = _commandInputBuffer.IndexOf("<stop/>");
                    // Takes the nearer of the two tags. For "xx<stop/>" posStartTag is -1 and
                    // posStopTag is 2, so two characters are removed and the next turn handles
                    // <stop/>.
                    int posNext = posStartTag == -1 ? posStopTag : (posStopTag == -1 ? posStartTag : Math.Min(posStartTag, posStopTag));
                    // A value of 0 cannot occur here because the buffer does not start with either
                    // tag; -1 means neither tag is present.
                    if (posNext <= 0)
                    {
                        break;
                    }
                    _commandInputBuffer = _commandInputBuffer.Remove(0, posNext);
                }
            }
            }
            TraceLog(string.Format("commandReceived 999 9"));
        }

        private void dataSocketClosed(object sender, EventArgs e)
        {
            TraceLog("TcpIpGameServer.dataSocketClosed 000");
        }

        private void dataConnectionEstablished(object sender, EventArgs e)
        {
            TraceLog("TcpIpGameServer.dataConnectionEstablished 000");
        }

        private void commandSocketClosed(object sender, EventArgs e)
        {
            TraceLog("TcpIpGameServer.dataSocketClosed 000");
        }

        private void commandConnectionEstablished(object sender, EventArgs e)
        {
            TraceLog("TcpIpGameServer.dataConnectionEstablished 000");
        }

        /// <summary>
        /// Send an Command to the wrapper (client) and wait for answer from wrapper (client)
        /// The answer has the format <tag>answer</tag> or if empty <tag/>
        /// Only returns only after a timeout or receiving the answer
        /// Return value is null on timeout or the string
        /// </summary>
        /// <param name="command"></param>
        /// <returns>the value between <command>value</command> or null if timeout occurs</returns>
        private string sendCommandAndWaitForAnswer(string command)
        {
            return sendCommandAndWaitForAnswer(command, command);
        }

        /// <summary>
        /// The waiting tag is set before the thread starts and before the send. This stops
        /// commandReceived from consuming a reply that arrives quickly.
        /// </summary>
        private string sendCommandAndWaitForAnswer(string command, string waitingTag)
        {
            TraceLog("sendCommandAndWaitForAnswer 000");

            // Returns null without sending when the command socket is already gone.
            if (_commandSocket == null || _commandSocket.IsStopped)
            {
                return null;
            }

            _waitingTag = waitingTag;
            _waitingResult = null;

            var th = new System.Threading.Thread(waitForCommandAnswer);
            th.Start();

            try
            {
                _commandSocket.Send(_commandEncoding.GetBytes($"<{command}/>"));
            }
            catch (Exception)
            {
                TraceLog(string.Format("sendCommandAndWaitForAnswer a 900 : EXCEPTION in send(). No answer", DateTime.Now));
                finalize();
                // After the sockets are closed the poller ends on its next check, so only a short
                // join is made.
                th.Join(10);
                _waitingResult = null;
                _waitingTag = null;
                return null;
            }

            // If the poller has not produced a result within 2000 ms, ret is null. Clearing the
            // tag afterwards lets commandReceived process the buffer again.
            th.Join(2000);
            string ret = _waitingResult;

            _waitingResult = null;
            _waitingTag = null;
            TraceLog("sendCommandAndWaitForAnswer a 999");
            return ret;
        }

        /// <summary>
        /// Checks the buffer every 20 ms for at most 2000 ms, which is about 100 checks. It stops
        /// early when the command socket is gone or stopped.
        /// </summary>
        private void waitForCommandAnswer()
        {
            TraceLog(string.Format("waitForAnswer 000 : {1}", DateTime.Now, _waitingTag));
            _waitingResult = null;

            const int sleepTimeMilliSeconds = 20;
            const int timeoutMilliseconds = 2 * 1000;

            int sleepTime = 0;

            while (true)
            {
                TraceLog(string.Format("waitForAnswer 010 : still waiting...", DateTime.Now));
                System.Threading.Thread.Sleep(sleepTimeMilliSeconds);

                sleepTime += sleepTimeMilliSeconds;

                // The timeout is tested before the buffer is examined, so the first check happens
                // after the first 20 ms sleep.
                if (sleepTime >= timeoutMilliseconds || _commandSocket == null || _commandSocket.IsStopped)
                {
                    TraceLog(string.Format("waitForAnswer 999 1 : no result", DateTime.Now));
                    return;
                }

                lock (_cmdInBufLock)
                {
                // For a waiting tag of "confirm" these are "<confirm>", "</confirm>" and
                // "<confirm/>".
                string startTag = "<" + _waitingTag + ">";
                string stopTag = "</" + _waitingTag + ">";
                string oneTag = "<" + _waitingTag + "/>";

                // An opening tag alone is not enough; polling goes on until the closing or
                // self-closing form is in the buffer.
                if (!_commandInputBuffer.Contains(stopTag) && !_commandInputBuffer.Contains(oneTag))
                {
                    continue;
                }

                if (_commandInputBuffer.Contains(stopTag))
                {
                    TraceLog(string.Format("waitForAnswer 200", DateTime.Now));
                    int posStart = _commandInputBuffer.IndexOf(startTag);
                    int posStop = _commandInputBuffer.IndexOf(stopTag);

                    // For "a<score>42</score>b", posStart is 1 and posStop is 10. Substring(8, 2)
                    // gives "42", and Remove(1, 17) leaves "ab". If the closing tag has no
                    // matching opening tag, the poller returns with a null result and the buffer
                    // is left as it was.
                    if (posStart != -1 && posStop != -1)
                    {
                        string result = _commandInputBuffer.Substring(posStart + startTag.Length, posStop - (posStart + startTag.Length));
                        _waitingResult = result;
                        _commandInputBuffer = _commandInputBuffer.Remove(posStart, (posStop - posStart) + stopTag.Length);
                    }
                    TraceLog(string.Format("waitForAnswer 999 9a", DateTime.Now));
                    return;
                }

                if (_commandInputBuffer.Contains(oneTag))
                {
                    TraceLog(string.Format("waitForAnswer 300", DateTime.Now));
                    int pos = _commandInputBuffer.IndexOf(oneTag);
                    if (pos != -1)
                    {
                        // An empty string marks success without a value, which callers tell apart
                        // from the null of a timeout.
                        _waitingResult = "";
                        _commandInputBuffer = _commandInputBuffer.Remove(pos, oneTag.Length);
                    }
                    TraceLog(string.Format("waitForAnswer 999 9b", DateTime.Now));
                    return;
                }
                }
            }
        }

        /// <summary>
        /// Unhooks the data handler so that data arriving later no longer raises the exception in
        /// newDataReceived.
        /// </summary>
        public void stopSendingData()
        {
            TraceLog(string.Format("stopSendingData 000", DateTime.Now));
            if (_dataSocket != null)
            {
                _dataSocket.NewDataReceived -= newDataReceived;
            }
        }
    }
}
