/*
 * Samples two channels from a native connection library on a background thread and passes them to
 * the base class's data handler. The constructor initializes the library and connects to the local
 * machine. Only when both calls succeed does it subscribe the handler to a static event and start
 * the thread. The thread reads both channels at a fixed rate and raises the event only while the
 * session state reads 1. All loop state is static, so instances share it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace NormeZo.MbpDevice
{
    /// <summary>
    /// Receive values from the native connection client library
    /// </summary>
    public class MbpDeviceManagerWELDEZO : MbpDeviceManager
    {
        private const string DllFileName = "ConnectionClient.dll";

        /// <summary>
        /// Reads per second: the loop waits Stopwatch.Frequency / 125 ticks, which is 8 ms, between
        /// reads.
        /// </summary>
        private static int m_sampleFrequency = 125;
        private static long m_lastElapsedTicks = 0;

        /// <summary>
        /// Most recent readings of channel 0 and channel 1.
        /// </summary>
        private static float[] m_lastValues = new float[2];
        /// <summary>
        /// Static, so once set it stops the loop for every instance; a later instance clears it
        /// before starting its thread.
        /// </summary>
        private static bool m_doStopThread = false;
        private static short m_statusWELDEZO;

        private bool _isDeviceFoundAndConnected;

        static Stopwatch sw = new Stopwatch();

        private static Thread m_weldezoThread;

        [DllImport(DllFileName, EntryPoint = "_cxcInitialize@4",
                        CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]

        public static extern bool cxcInitialize(short ver);

        [DllImport(DllFileName, EntryPoint = "_cxcConnectA@4",
                        CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]

        public static extern bool cxcConnect(string ver);

        [DllImport(DllFileName, EntryPoint = "_cxcGetStates@12",
                        CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]

        public static extern TtlCxc.CXC_RESULT cxcGetStates(out TtlCxc.CXC_ACTION_STATE ver, out short a, short b);

        [DllImport(DllFileName, EntryPoint = "_cxcGetSessionState@4",
                        CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]

        public static extern bool cxcGetSessionState(out short state);

        /// <summary>
        /// Static, so each successful construction adds another handler and every handler receives
        /// each sample.
        /// </summary>
        private static event DataRecievedEventHandler m_weldezoDataReceived;

        public MbpDeviceManagerWELDEZO()
        {
            bool isInit = cxcInitialize(100);
            bool isConn = cxcConnect("127.0.0.1");
            if (isInit && isConn)
            {
                m_weldezoDataReceived += new DataRecievedEventHandler(_mbpComDevice_DataRecieved);
                _isDeviceFoundAndConnected = true;

                m_doStopThread = false;
                m_weldezoThread = new Thread(WELDEZOLoop);
                m_weldezoThread.IsBackground = true;
                m_weldezoThread.Start();
            }
        }

        /// <summary>
        /// Checks the stopwatch on every pass without sleeping. The next read is due 8 ms after the
        /// previous one started.
        /// </summary>
        private void WELDEZOLoop()
        {
            sw.Restart();
            while (!m_doStopThread)
            {
                if (sw.ElapsedTicks >= m_lastElapsedTicks + Stopwatch.Frequency / m_sampleFrequency)
                {

                    m_lastElapsedTicks = sw.ElapsedTicks;

                    TtlCxc.CXC_ACTION_STATE tagActionState = new TtlCxc.CXC_ACTION_STATE();
                    short DataGetSize = 8;

                    for (int i = 0; i < m_lastValues.Length; i++)
                    {
                        DataGetSize = 8;
                        cxcGetStates(out tagActionState, out DataGetSize, (short)i);
                        // Only nLast from each channel's state is kept.
                        m_lastValues[i] = tagActionState.nLast;
                    }

                    cxcGetSessionState(out m_statusWELDEZO);

                    // Channel 1 is negated before conversion, so the same angle on both channels
                    // gives mirrored values: 30 and 30 give 49150 and 16383 before clamping.
                    if (m_statusWELDEZO == 1)
                        m_weldezoDataReceived.Invoke(null, new DataRecievedEventArgs(GradToUshort(m_lastValues[0]), GradToUshort(-m_lastValues[1])));

                }

            }

        }

        /// <summary>
        /// Maps an angle in degrees through its sine onto 0..65534, centred at 32767. So 0 gives
        /// 32767, 90 gives 65534, -90 gives 0 and 30 gives 49150. The result is then clamped
        /// between 0 and MbpDeviceMaxValue.
        /// </summary>
        private ushort GradToUshort(float g)
        {
            double sin = Math.Sin(g * Math.PI / 180f);
            return (ushort)Math.Max(Math.Min((int)(32767 + 32767 * sin), MbpDeviceMaxValue), 0);
        }

        public override bool IsDevicePresent => _isDeviceFoundAndConnected;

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
            return _isDeviceFoundAndConnected;
        }

        /// <summary>
        /// Sets the static stop flag, which ends the shared sampling loop at its next check.
        /// </summary>
        protected override bool disconnectMbpDeviceInternal()
        {
            m_doStopThread = true;
            return true;
        }

        protected override bool connectMbpDeviceInternal()
        {
            return _isDeviceFoundAndConnected;
        }
    }
}
