/*
 * Reads pairs of values from a server on the local machine over TCP and passes them to the base
 * class's data handler. The constructor starts a thread that connects, sends a start message and
 * then polls the stream about every millisecond. It appends the received ASCII text and cuts
 * complete <...> messages out of it with searchForMessages. Fields 2 and 3 of each message become
 * one DataRecievedEventArgs, and disconnecting only sets a flag that ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace NormeZo.MbpDevice
{
    /// <summary>
    /// Receive values via TCP Client/Server Architecture
    /// </summary>
    public class MbpDeviceManagerTcpReceiver : MbpDeviceManager
    {
        private Thread m_clientThread;
        private TcpClient m_tcpClient;
        /// <summary>
        /// Set by disconnectMbpDeviceInternal; the receive loop checks it before each poll.
        /// </summary>
        private bool m_abort;

        /// <summary>
        /// Routes each parsed pair to _mbpComDevice_DataRecieved.
        /// </summary>
        private event DataRecievedEventHandler m_tcpDataReceivedEventHandler;

        public MbpDeviceManagerTcpReceiver()
        {
            m_clientThread = new Thread(this.clientThreadWork);
            m_clientThread.Start();

            m_tcpDataReceivedEventHandler += new DataRecievedEventHandler(_mbpComDevice_DataRecieved);
        }

        public void clientThreadWork()
        {
            Int32 port = 13000;

            // Connect to server
            try
            {

                // Create a TcpClient.
                // Note, for this client to work you need to have a TcpServer 
                // connected to the same adress as specified by the server, port
                // combination.
                m_tcpClient = new TcpClient("127.0.0.1", port);
            }
            catch
            {
                // On failure the thread ends here and m_tcpClient stays null, so IsDevicePresent
                // and isConnected report false.
                MessageBox.Show("TCP: Server wurde nicht gefunden.");
                return;
            }

            // Translate the start message into ASCII and store it as a Byte array.

            Byte[] data = System.Text.Encoding.ASCII.GetBytes("<sendStart>");

            // Get a client stream for reading and writing.

            NetworkStream stream = m_tcpClient.GetStream();

            // Send the message to the connected TcpServer. 
            stream.Write(data, 0, data.Length);

            // Received text not yet split into messages.
            string receivedMessages = "";

            while (!m_abort)
            {

                Thread.Sleep(1);

                // Skipping when no data waits keeps Read from blocking, so m_abort is seen within
                // a few milliseconds.
                if (!stream.DataAvailable) { continue; }

                Byte[] responseData = new Byte[256];
                int bytes = stream.Read(responseData, 0, responseData.Length);

                // Text is kept across reads, so a message split over two reads is completed when
                // its '>' arrives.
                receivedMessages += Encoding.ASCII.GetString(responseData, 0, bytes);

                string rest;
                var mes = searchForMessages(receivedMessages, out rest);
                receivedMessages = rest;

                foreach (string message in mes)
                {
                    string[] rawValues = message.Split('|');
                    // Skips messages with fewer than four '|' fields or with field 2 or 3 shorter
                    // than two characters. The first two characters of those fields are dropped
                    // before parsing, so x|y|AB120|CD80 gives 120 and 80.
                    if (rawValues.Length < 4 || rawValues[2].Length < 2 || rawValues[3].Length < 2) { continue; }
                    int p1RAW;
                    int p2RAW;
                    if (!Int32.TryParse(rawValues[2].Substring(2), out p1RAW)) { continue; }
                    if (!Int32.TryParse(rawValues[3].Substring(2), out p2RAW)) { continue; }
                    m_tcpDataReceivedEventHandler(null, new DataRecievedEventArgs((UInt16)p1RAW, (UInt16)p2RAW));
                }

            }

        }

        /// <summary>
        /// Cuts every complete &lt;...&gt; message out of input and returns their insides, dropping
        /// text before each start. A message starts at the last '&lt;' before the first '&gt;', so
        /// ab&lt;1|2&gt;c&lt;3 returns 1|2 with rest c&lt;3, and &lt;a&lt;b&gt; yields only b.
        /// </summary>
        public string[] searchForMessages(string input, out string rest)
        {
            List<string> messages = new List<string>();
            rest = input;

            while (true)
            {

                char[] charArray = rest.ToCharArray();
                int startIndex = -1;
                int endIndex = -1;

                for (int i = 0; i < charArray.Length; i++)
                {
                    if (charArray[i] == '<')
                    {
                        startIndex = i;
                    }
                    if (startIndex != -1 && charArray[i] == '>')
                    {
                        endIndex = i;
                        break;
                    }
                }

                if (startIndex == -1 || endIndex == -1) { break; }

                string temp = rest.Substring(startIndex + 1, endIndex - startIndex - 1);
                messages.Add(temp);
                rest = rest.Remove(0, endIndex + 1);

            }

            return messages.ToArray();
        }

        public override bool IsDevicePresent => (m_tcpClient != null);

        public override PointF pointRecalculation(PointF point)
        {
            return point;
        }

        internal override void finalize()
        {
            disconnectMbpDeviceInternal();
        }

        protected override bool isConnected()
        {
            return m_tcpClient != null;
        }

        /// <summary>
        /// Only raises the flag; the receive thread leaves its loop at its next check.
        /// </summary>
        protected override bool disconnectMbpDeviceInternal()
        {
            m_abort = true;
            return true;
        }

        protected override bool connectMbpDeviceInternal()
        {
            return m_tcpClient != null;
        }
    }
}
