/*
 * Wraps one TCP connection, either dialled out as a client or accepted by a listener, and delivers
 * what arrives through events. WaitForConnection picks the path from the Type given to the
 * constructor. The client path retries a blocking connect once a second on the caller's thread.
 * The server path binds a listener and hands accepting to a background thread that ends after one
 * accept attempt. Both paths meet in establishConnection, which sets _isSocketOpen, starts a
 * receiving thread that raises NewDataReceived per read, and raises ConnectionEstablished. The
 * volatile flags _isSocketOpen and _doListenForClients are shared between the caller's thread and
 * these threads, and Shutdown, Close and Exit clear them to end the loops.
 */
namespace Helper
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
    
	public class MtSocket
	{
		/// <summary>
		/// The connected socket used by Send and readingLoop: in server mode the socket returned by
		/// the accept, in client mode the one created by connectAsClient.
		/// </summary>
		private Socket _clientSocket;
		/// <summary>
		/// Set only in server mode; connectAsServerAsync builds it only while it is null, so later
		/// server calls reuse the same bound, listening socket.
		/// </summary>
		private Socket _listenerSocket;
		/// <summary>
		/// True from establishConnection until Shutdown or a failed receive clears it; readingLoop
		/// runs only while it is true, and IsConnected and IsStopped read it from other threads.
		/// </summary>
		private volatile bool _isSocketOpen;
        /// <summary>
        /// Socket type.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Socket type 1.
            /// </summary>
            None,
            /// <summary>
            /// Socket type 2.
            /// </summary>
            Client,
            /// <summary>
            /// Socket type 3.
            /// </summary>
            Server
        };

		// Socket parameters
		private readonly Type _type;
		private readonly string _hostIP;
		private readonly int _portNumber;
		/// <summary>
		/// Message of the exception WaitForConnection throws when a client connect fails with
		/// socket error code 10061.
		/// </summary>
		public const string ErrorFoundNoServer = "No Server";
        private Thread _listenerThread;
        private Thread _receivingThread;
        /// <summary>
        /// Lets listenerLoop block until onAccept signals that one accept attempt has finished,
        /// whether it succeeded or failed.
        /// </summary>
        private readonly ManualResetEvent _acceptDone = new ManualResetEvent(false);

		public bool IsStopped
		{
			get {
                TraceLog("IsStopped 000 : isOpen=" + _isSocketOpen.ToString());
                return !_isSocketOpen;
            }
		}

		public bool IsConnected
		{
			get
            {
                TraceLog("IsConnected 000 isOpen=: " + _isSocketOpen.ToString());
                return _isSocketOpen;
            }
		}

		/// <summary>
		/// Sets ReuseAddress on every socket this class creates or accepts, and is also passed to
		/// Disconnect in the finalizer.
		/// </summary>
		private readonly bool _doReuse = true;
        
		/// <summary>
		/// Loop condition for both the listener loop and the client retry loop; onAccept clears it
		/// after any accept attempt, and Exit clears it to stop either loop.
		/// </summary>
		private volatile bool _doListenForClients = true;

        /// <summary>
        /// An instance made here keeps Type.None, a null host and port 0, so WaitForConnection does
        /// nothing for it.
        /// </summary>
        public MtSocket()
        {
            TraceLog("MtSocket 1 000");
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="type">Socket type</param>
        /// <param name="hostIP">IP address</param>
        /// <param name="portNumber">Port number</param>
        public MtSocket(Type type, string hostIP, int portNumber)
        {
            TraceLog("MtSocket 2 000");
            _type = type;
            _hostIP = hostIP;
            _portNumber = portNumber;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~MtSocket()
        {
            TraceLog("~MtSocket 000");
            // The listener is closed first; Close then closes the client socket and raises
            // SocketClosed, here on the finalizer thread.
            if (_listenerSocket != null)
            {
                TraceLog("~MtSocket 100");
                // Runs on the finalizer thread; Disconnect on a listening socket that was never
                // connected can throw here, so that error is ignored.
                try
                {
                    _listenerSocket.Disconnect(_doReuse);
                }
                catch (Exception)
                {
                }
                _listenerSocket.Close();
                _listenerSocket = null;
            }

            Close();
            _clientSocket = null;
            TraceLog("~MtSocket 999");
        }
        /// <summary>
        /// Writes two trace lines per call: a timestamp, the socket type and the message, then this
        /// object's ToString and the open flag.
        /// </summary>
        void TraceLog(string msg)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} : {1} : MtSocket.{2}", DateTime.Now, _type, msg));
            System.Diagnostics.Trace.WriteLine("   -->" + this + " / " + _isSocketOpen.ToString());
        }

        /// <summary>
        /// Runs on _receivingThread. Each Receive blocks for up to 1024 bytes, and the bytes read
        /// are copied into an exactly sized array, so a 300-byte read yields a 300-byte Data. A
        /// read of 0 means the peer closed its side, so the socket is shut down and closed. An
        /// exception while _isSocketOpen is still true is traced and closes the socket; one thrown
        /// after Shutdown cleared the flag ends the loop without a trace.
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
                    int read = _clientSocket.Receive(buf);
                    data = new byte[read];
                    Buffer.BlockCopy(buf, 0, data, 0, (int)read);
                    if (read == 0)
                    {
                        TraceLog("readingLoop 110 : other end is shutting down");
                        Shutdown();
                        Close();
                        break;
                    }
                    OnNewDataReceived(new MtSocketEventArgs(data));
                }
            }
            catch (Exception e)
            {
                if (_isSocketOpen)
                {
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                    _isSocketOpen = false;
                    Close();
                }
            }
            TraceLog("readingLoop 999");
        }

        /// <summary>
        /// Runs on _listenerThread. Each pass issues one AcceptAsync and waits on _acceptDone.
        /// AcceptAsync returns false when the accept finished synchronously; Completed is then not
        /// raised, so onAccept is called directly. Because onAccept clears _doListenForClients in
        /// both its branches, the loop ends after one accept attempt.
        /// </summary>
        private void listenerLoop()
        {
            TraceLog("Waiting for a connection...");

            while (_doListenForClients)
            {
                // Set the event to nonsignaled state.
                _acceptDone.Reset();

                // A fresh SocketAsyncEventArgs each pass, so AcceptSocket starts null and the
                // accept creates the new socket.
                var acceptEvent = new SocketAsyncEventArgs();
                acceptEvent.UserToken = this;
                acceptEvent.Completed += onAccept;
                if (!_listenerSocket.AcceptAsync(acceptEvent))
                {
                    onAccept(_listenerSocket, acceptEvent);
                }

                // Wait until a connection is made before continuing.
                _acceptDone.WaitOne();
            }
        }

        /// <summary>
        /// Resolves _hostIP through DNS and binds to the first address returned; Listen(10) allows
        /// a backlog of 10 pending connections. Failures in resolving, binding or listening close
        /// and discard the listener and are rethrown to WaitForConnection's caller, while a failure
        /// to start the thread is only traced.
        /// </summary>
        private void connectAsServerAsync()
        {
            try
            {
                TraceLog(string.Format("connectAsServerAsync 000 : {0} {1}", _hostIP, _portNumber));
                if (_listenerSocket == null)
                {
                    var ipHostInfo = Dns.GetHostEntry(_hostIP);
                    IPAddress ipAddress = ipHostInfo.AddressList[0];
                    var remoteEndPoint = new IPEndPoint(ipAddress, _portNumber);
                    _listenerSocket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    if (_doReuse)
                    {
                        _listenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    }
                    _listenerSocket.Bind(remoteEndPoint);
                    _listenerSocket.Listen(10);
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
                if (_listenerSocket != null)
                {
                    _listenerSocket.Close();
                    _listenerSocket = null;
                }
                throw;
            }
        }

        /// <summary>
        /// On success the accepted socket becomes _clientSocket and establishConnection runs before
        /// _acceptDone is set, so ConnectionEstablished has already been raised when listenerLoop
        /// wakes.
        /// </summary>
        private void onAccept(object sender, SocketAsyncEventArgs e)
        {
            // A failed accept, such as one aborted when Exit closes the listener, ends the
            // listener loop without a connection.
            if (e.SocketError != SocketError.Success)
            {
                _doListenForClients = false;
                _acceptDone.Set();
                return;
            }
            _clientSocket = e.AcceptSocket;
            if (_doReuse)
            {
                _clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            }

            establishConnection();
            _doListenForClients = false;
            _acceptDone.Set();
        }

        /// <summary>
        /// Shared end of the client and server paths. _isSocketOpen is set before StartReceiving
        /// because readingLoop ends at once if it reads false; ConnectionEstablished comes after
        /// the receiving thread starts, so NewDataReceived can be raised before its handlers run.
        /// </summary>
        private void establishConnection()
        {
            TraceLog(string.Format("establishConnection 000 : Socket connected to {0}", _clientSocket.RemoteEndPoint.ToString()));
            _isSocketOpen = true;
            TraceLog(string.Format("establishConnection 010 : isSocketOpen = {0}", _isSocketOpen));
            StartReceiving();
            OnConnectionEstablished();
        }

        /// <summary>
        /// For Client it blocks the calling thread until connected or until Exit is called from
        /// another thread; for Server it returns once the listener thread is started, and the
        /// connection is reported later through ConnectionEstablished.
        /// </summary>
        public void WaitForConnection()
        {
            switch (_type)
            {
                case Type.Client:
                    try
                    {
                        connectAsClient();
                    }
                    catch ( Exception ex )
                    {
                        // Only socket error code 10061 reaches the caller, as an exception
                        // carrying ErrorFoundNoServer; other exceptions are traced and
                        // WaitForConnection returns normally.
                        if ( ex is SocketException)
                        {
                            if ((ex as SocketException).ErrorCode == 10061 )
                            {
                                throw new Exception(MtSocket.ErrorFoundNoServer);
                            }
                        }
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                        System.Diagnostics.Trace.WriteLine(ex.StackTrace);
                    }
                    break;
                case Type.Server:
                    connectAsServerAsync();
                    break;
                default:
                    ;
                    break;
            }
        }

        /// <summary>
        /// Uses the first address DNS returns for _hostIP. A failed Connect is retried on the same
        /// socket after a one-second sleep, while DNS and socket creation errors are not retried
        /// and propagate to WaitForConnection.
        /// </summary>
        private void connectAsClient()
        {
            TraceLog(string.Format("connectAsClient 000 : {0} {1}", _hostIP, _portNumber));
            var ipHostInfo = Dns.GetHostEntry(_hostIP);
            IPAddress ipAddress = ipHostInfo.AddressList[0];
            var remoteEndPoint = new IPEndPoint(ipAddress, _portNumber);
            _clientSocket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            if (_doReuse)
            {
                _clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            }
            // Connect to the remote endpoint.
            bool retry = true;
            // Set true here so that an Exit from an earlier session does not stop this loop before
            // its first attempt.
            _doListenForClients = true;
            // Retries once a second until the peer answers or Exit is called.
            while ( retry && _doListenForClients )
            {
                try
                {
                    _clientSocket.Connect(remoteEndPoint);
                    establishConnection();
                    retry = false;
                }
                catch (Exception )
                {
                    retry = true;
                    Thread.Sleep(1000);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Sends synchronously on the caller's thread through the current _clientSocket, the same
        /// socket readingLoop receives on.
        /// </summary>
        public void Send(byte[] content)
        {
            _clientSocket.Send(content);
        }

        /// <summary>
        /// Shuts down and closes the connection, raising SocketClosed, then clears
        /// _doListenForClients so a client retry loop stops at its next check, and closes the
        /// listener so a pending accept completes with an error and onAccept ends the listener
        /// loop.
        /// </summary>
        public void Exit()
        {
            TraceLog("Exit 000 ----------------------------------------");
            Shutdown();
            Close();
            _doListenForClients = false;
            if (_listenerSocket != null)
            {
                _listenerSocket.Close();
                _listenerSocket = null;
            }
        }

        /// <summary>
        /// Closes the client socket if there is one but keeps the reference, and raises
        /// SocketClosed on every call, so a close from readingLoop followed by Exit raises it
        /// twice.
        /// </summary>
        private void Close()
        {
            TraceLog("Close 000\n");
            if (_clientSocket != null)
            {
                _clientSocket.Close();
            }
            OnSocketClose();
            TraceLog("Close 999 : Socket closed.\n");
        }

        /// <summary>
        /// Acts only while _isSocketOpen is true and clears the flag first, so readingLoop stops
        /// rather than reporting its pending Receive as a failure, and a second call does nothing.
        /// </summary>
        public void Shutdown()
        {
            TraceLog("Shutdown 000");
            if (_isSocketOpen)
            {
                _isSocketOpen = false;
                TraceLog(string.Format("Shutdown 010: isSocketOpen = {0}", _isSocketOpen));
                _clientSocket.Shutdown(SocketShutdown.Both);
            }
            TraceLog("Shutdown 999");
        }

        /// <summary>
        /// Starts a new receiving thread per connection; a failure to start it is only traced.
        /// </summary>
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
		/// Raised on the receiving thread, so handlers run off the caller's thread and the next
		/// Receive waits until they return.
		/// </summary>
		protected virtual void OnNewDataReceived(MtSocketEventArgs e)
		{
			if (NewDataReceived != null)
			{
				NewDataReceived(this, e);
			}
		}

		/// <summary>
		/// Raised with null event arguments, as is ConnectionEstablished below.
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
	}
}
