/*
 * Provides the same client and server connection and events as MtSocket, built on TcpClient,
 * TcpListener and a NetworkStream. In client mode WaitForConnection returns at once and a separate
 * thread retries the connect once a second. In server mode a listener thread keeps accepting until
 * Exit stops it. establishConnection opens the stream, sets _isSocketOpen and starts a receiving
 * thread that raises NewDataReceived per read. When the peer closes or a read fails, that thread
 * calls Exit, which closes the connection and the listener.
 */
namespace Helper
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;

	public class MtSocket2
	{
		private TcpListener _listenerTcp;
		private TcpClient _clientTcp;
		private NetworkStream _networkStream;
		/// <summary>
		/// Set by establishConnection and cleared only by Close; gates readingLoop and makes
		/// listenerLoop reject new clients while true.
		/// </summary>
		private volatile bool _isSocketOpen;
		private readonly object _exitLock = new object();
        
        //Socket type
        public enum Type
        {
            None,
            Client,
            Server,
            /// <summary>
            /// An alias: TCPIP_SERVER has the same value as Server, so it takes the server path in
            /// WaitForConnection.
            /// </summary>
            TCPIP_SERVER = Server
        };
        
        // Parameters
        private readonly Type _type;
        private readonly string _hostIP;
        private readonly int _portNumber;
        private Thread _receivingThread;
		private Thread _listenerThread;

		/// <summary>
		/// Exit clears it to end the listener loop and the client connect loop; unlike MtSocket, an accepted connection does
		/// not clear it.
		/// </summary>
		private volatile bool _doListenForClients = true;
        /// <summary>
        /// Invariant culture keeps the trace timestamp format the same under any system locale.
        /// </summary>
        private System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;

        public MtSocket2(Type type, string hostIP, int portNumber)
        {
            TraceLog("MtSocket1 Creator 000 ----------------------------------------");
            _type = type;
            _hostIP = hostIP;
            _portNumber = portNumber;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~MtSocket2()
        {
            // Collecting an instance runs the full Exit, which can raise SocketClosed on the
            // finalizer thread.
            Exit();
        }
        
        /// <summary>
        /// Closes the connection only if it is open, so through here SocketClosed is raised at most
        /// once per connection. It then closes the listener's socket and stops it, which makes a
        /// blocked AcceptTcpClient throw, and with _doListenForClients cleared listenerLoop ends.
        /// Setting _listenerTcp to null lets a later server WaitForConnection create a new
        /// listener.
        /// </summary>
        public void Exit()
        {
            TraceLog("Exit 000 ----------------------------------------");
            // The reading thread exits when the peer closes, often while the owner exits too;
            // TcpListener.Stop leaves Server null for a moment, which the other caller met.
            lock (_exitLock)
            {
            if (_isSocketOpen)
            {
                Close();
            }
            if (_listenerTcp != null)
            {
                _listenerTcp.Server.Close();
                _listenerTcp.Stop();
            }
            _doListenForClients = false;
            _listenerTcp = null;
            }
        }
        
        //--------------------------------------------------------------------------------
        // Properties
        public bool IsStopped
        {
            get
            {
                return !_isSocketOpen;
            }
        }
        
        public bool IsConnected
        {
            get
            {
                return _isSocketOpen;
            }
        }
        
        //--------------------------------------------------------------------------------
        
        public void WaitForConnection()
        {
            // Neither path blocks: client connecting and server accepting both run on background
            // threads, and success is reported only through ConnectionEstablished. Client-mode
            // errors are traced, not thrown.
            switch( _type )
            {
                case Type.Client:
                    try
                    {
                        connectAsClient();
                    }
                    catch( Exception ex )
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                        System.Diagnostics.Trace.WriteLine(ex.StackTrace);
                    }
                    break;
                case Type.Server:
                    connectAsServer();
                    break;
                default:
                    ;
                    break;
            }
        }

        /// <summary>
        /// Creates the TcpClient that connectClientLoop connects and starts that loop on a thread
        /// not stored in a field, so Exit ends it only through _doListenForClients.
        /// </summary>
        private void connectAsClient()
        {
            TraceLog(string.Format("connectAsClient 000 : {0} {1}", _hostIP, _portNumber));

            _clientTcp = new TcpClient();
            _doListenForClients = true;
            
            // Create a thread
            var connectingTh = new Thread(connectClientLoop);
            connectingTh.Start();            
        }

        /// <summary>
        /// TcpClient.Connect is given the host name and resolves it itself, whereas MtSocket uses
        /// only the first DNS address. Each failure is traced and retried after one second on the
        /// same TcpClient until the connect succeeds or Exit clears _doListenForClients.
        /// </summary>
        private void connectClientLoop()
        {
            TraceLog("connectClientLoop 000");
            // Loop until connected
            bool retry = true;
            while ( retry && _doListenForClients )
            {
                try
                {
                    _clientTcp.Connect(_hostIP, _portNumber);
                    establishConnection();
                    retry = false;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    retry = true;
                    Thread.Sleep(1000);
                    continue;
                }
                break;
            }
            TraceLog("connectClientLoop 999");
        }

        /// <summary>
        /// _hostIP must be a literal IP address here, since IPAddress.Parse is used instead of DNS;
        /// a host name makes Parse throw, which is only traced and not passed to the caller. An
        /// existing listener is reused.
        /// </summary>
        private void connectAsServer()
        {
            try
            {
                TraceLog(string.Format("connectAsServerAsync 000 : {0} {1}", _hostIP, _portNumber));
                
                if (_listenerTcp == null)
                {
                    var ipAddress = IPAddress.Parse(_hostIP);
                    // 接続を待機するIPアドレス情報と、ポート番号でTcpListenerを作成
                    _listenerTcp = new TcpListener(ipAddress, _portNumber);
                    _listenerTcp.Start();
                }
                
                try
                {
                    // Start the listener loop on different thread
                    _doListenForClients = true;
                    _listenerThread = new Thread(listenerLoop);
                    _listenerThread.Start();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
            }
            catch (Exception ex2)
            {
                System.Diagnostics.Trace.WriteLine(ex2.ToString());
                _listenerTcp = null; // not started, e.g. the port is in use: the next call makes a new one
            }
        }

        /// <summary>
        /// Clears _isSocketOpen before closing the stream and the client, so readingLoop, whose
        /// blocked Read fails when the stream closes, ends quietly instead of calling Exit again.
        /// </summary>
        private void Close()
        {
            TraceLog("Close 000\n");
            _isSocketOpen = false;
            if (_networkStream != null)
            {
                _networkStream.Close();
            }
            if (_clientTcp != null)
            {
                _clientTcp.Close();
            }
            OnSocketClose();
            TraceLog("Close 999 : Socket closed.\n");
        }

        /// <summary>
        /// Each client that becomes current runs establishConnection, and so the
        /// ConnectionEstablished handlers, on this listener thread before the next accept starts.
        /// Every exception is swallowed, and the loop tries again while _doListenForClients is
        /// true.
        /// </summary>
        private void listenerLoop()
        {
            TraceLog("listenerLoop 000");
            TraceLog("listenerLoop 010 : Waiting for a connection...");

            // Keeps accepting after a connection; a client arriving while one is connected is
            // closed at once.
            while (_doListenForClients)
            {
                try
                {
                    // Accept the client connection
                    var client = _listenerTcp.AcceptTcpClient();
                    if (_isSocketOpen)
                    {
                        client.Close();
                        continue;
                    }
                    _clientTcp = client;
                    establishConnection();
                }
                catch
                {
                    // Closing the listener causes an exception here
                }
            }                            
            TraceLog("listenerLoop 999");
        }

        /// <summary>
        /// A ReadTimeout of -1 means no timeout, so Read blocks until data arrives, the peer closes
        /// or Close runs. The flag is set before the reader thread starts, since readingLoop ends
        /// at once if it reads false.
        /// </summary>
        private void establishConnection()
        {
            TraceLog(string.Format("establishConnection 000 : Socket connected to {0}", _clientTcp.ToString()));
            _networkStream = _clientTcp.GetStream();
            _networkStream.ReadTimeout = -1;
            
            _isSocketOpen = true;
            TraceLog(string.Format("establishConnection 010 : isSocketOpen = {0}", _isSocketOpen));
            StartReceiving();
            OnConnectionEstablished();
        }

        private void StartReceiving()
        {
            TraceLog("StartReceiving 000");
            try
            {
                // Start the loop
                _receivingThread = new Thread(readingLoop);
                _receivingThread.Start();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
            TraceLog("StartReceiving 999");
        }
        
        /// <summary>
        /// Writes the whole array synchronously to the current connection's stream on the caller's
        /// thread.
        /// </summary>
        public void Send(byte[] content)
        {
            _networkStream.Write(content, 0, content.Length);            
        }

        /// <summary>
        /// Each Read returns up to 1024 bytes, copied to an exactly sized array, so a 10-byte
        /// message arrives as a 10-byte Data. A return of 0 means the peer closed; that, or a read
        /// error while the socket is still marked open, calls Exit. Exit also stops the listener,
        /// so after a disconnect a server accepts no more clients until WaitForConnection runs
        /// again.
        /// </summary>
        private void readingLoop()
        {
            TraceLog("readingLoop 000");
            try
            {
                byte[] buf = null;
                byte[] data = null;
                while (_isSocketOpen)
                {
                    buf = new byte[1024]; // 1024 bytes receiving buffer

                    int read = _networkStream.Read(buf, 0, 1024);
                    if (read == 0)
                    {
                        TraceLog("readingLoop 110 : other end is shutting down");
                        Exit();
                        break;
                    }

                    data = new byte[read];
                    Buffer.BlockCopy(buf, 0, data, 0, (int) read);
                    OnNewDataReceived(new MtSocketEventArgs(data));
                }
            }
            catch ( Exception e )
            {
                if (_isSocketOpen)
                {
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                    Exit();
                }
            }

            TraceLog("readingLoop 999");
        }
        
        //--------------------------------------------------------------------------------
		/// <summary>
		/// Raised when the socket has been closed.
		/// </summary>
		public event EventHandler SocketClosed;
        /// <summary>
        /// Raised when a connection has been established.
        /// </summary>
		public event EventHandler ConnectionEstablished;
        /// <summary>
        /// Raised when new data has been received from the device.
        /// </summary>
		public event EventHandler<MtSocketEventArgs> NewDataReceived;
        
		/// <summary>
		/// Raised on the receiving thread; a slow handler delays the next Read.
		/// </summary>
		protected virtual void OnNewDataReceived(MtSocketEventArgs e)
		{
			if (NewDataReceived != null)
			{
				NewDataReceived(this, e);
			}
		}

		/// <summary>
		/// Raised from Close inside Exit's lock, with null event arguments.
		/// </summary>
		protected virtual void OnSocketClose()
		{
            TraceLog("OnSocketClose 000");
			if (SocketClosed != null)
			{
				SocketClosed(this, null);
			}
		}

		protected virtual void OnConnectionEstablished()
		{
            TraceLog("OnConnectionEstablished 000");
			if (ConnectionEstablished != null)
			{
				ConnectionEstablished(this, null);
			}
		}
        
        /// <summary>
        /// One trace line per call, with a millisecond timestamp and the socket type.
        /// </summary>
        void TraceLog(string msg)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} : {1} : MtSocket2.{2}", DateTime.Now.ToString("HH:mm:ss.fff", ci), _type, msg));
        }
    }
}
