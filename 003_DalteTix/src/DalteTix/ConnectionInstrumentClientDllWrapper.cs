/*
 * Binds the exported functions of the native connection client through P/Invoke and turns their
 * raw outputs into managed values. Each import uses the stdcall decorated entry name, where the
 * number after the at sign is the byte size of the arguments. The internal helpers allocate fixed
 * byte buffers and let the native call fill them and report a record or sample count. They then
 * decode the bytes four at a time with BitConverter. WeldezoConnectionInstrument calls them in the
 * order initialize, connect, the data getters while connected, then disconnect and terminate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


// =========================================================================================================================
// CLASS  ConnectionInstrumentClientDllWrapper
// =========================================================================================================================
namespace DalteTix
{
    class ConnectionInstrumentClientDllWrapper
    {
        #region Constants

        private const string DllFileName = "ConnectionClient.dll";

        #endregion Constants


        #region .NET Wrapper Methods for ConnectionInstrument

        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: _cxcInitialize :   CXC_RESULT CXC_EXPORT WINAPI cxcInitialize( unsigned long _version );
        // --------------------------	---------------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcInitialize@4", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern bool _cxcInitialize(int connectionInstrumentVersion);

        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: _cxcConnectA:   CXC_RESULT CXC_EXPORT WINAPI cxcConnectA(char * host);
        // --------------------------	---------------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcConnectA@4", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern bool cxcConnect(string ipAddress);


        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: _cxcDisconnect:   CXC_RESULT CXC_EXPORT WINAPI cxcDisconnect();
        // --------------------------	---------------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcDisconnect@0", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern bool cxcDisconnect();

        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: _cxcTerminate  :   CXC_RESULT CXC_EXPORT WINAPI cxcTerminate();
        // --------------------------	---------------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcTerminate@0", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern bool cxcTerminate();
        #endregion Wrapper Methods for ConnectionInstrument


        #region .NET Wrapper Methods for ConnectionInstrumentClient


        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: cxcGetFormats  :  CXC_RESULT CXC_EXPORT WINAPI cxcGetFormats(CXC_CHANNEL_FORMAT* buffer, short* nChannels, short ixStart);
        // --------------------------	-----------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcGetFormats@12", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern bool cxcGetFormats(
              [Out] byte[] buffer,
              out int nbFormats,
              int ixStart
        );


        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: cxcGetStates  :  CXC_RESULT CXC_EXPORT WINAPI cxcGetStates(CXC_CHANNEL_STATE* buffer, short* nChannels, short ixStart);
        // --------------------------	-------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcGetStates@12", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern TtlCxc.CXC_RESULT cxcGetStates(
              [Out] byte[] buffer,
              out int nbStates,
              int ixStart
        );


        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: cxcGetSessionMode  :  CXC_RESULT CXC_EXPORT WINAPI cxcGetSessionMode(CXC_SESSIONSMODE *mode);
        // --------------------------	-------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcGetSessionMode@4", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern bool cxcGetSessionMode(
             out int mode          // get_session_mode returns CXCSESSIONMODE
        );  


        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: cxcGetSessionState  :  CXC_RESULT CXC_EXPORT WINAPI cxcGetSessionState(CXC_SESSIONSTATE *state);
        // --------------------------	-------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcGetSessionState@4", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern bool cxcGetSessionState(
             out int state         // get_session_state returns CXCSESSIONSTATE
        );


        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: cxcGetActionData  :  CXC_RESULT CXC_EXPORT WINAPI cxcGetActionData_b(short ixChannel, short maxBuffer, byte* buffer, short* nRead, short* nLost);
        // --------------------------	-----------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcGetActionData@20", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern TtlCxc.CXC_RESULT cxcGetActionData(
              int ixChannel,
              int maxBuffer,
              [Out] byte[] buffer,
              out int nbRead,
              out int nbLost
        );


        // -----------------------------------------------------------------------------------------------------------------
        // [C++]: cxcGetGetClientId  :  CXC_RESULT CXC_EXPORT WINAPI cxcGetClientId(long* weldezoClientId);
        // --------------------------	------------------------------------------------------------------------------------
        [DllImport(DllFileName, EntryPoint = "_cxcGetClientId@4", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static private extern TtlCxc.CXC_RESULT cxcGetClientId(
             out int weldezoClientId
        );

        #endregion Wrapper Methods for ConnectionInstrumentClient


        #region Private Class Methods

        /// <summary>
        /// Passes CXC.VERSION (0x300) to the native initializer; WeldezoConnectionInstrument calls
        /// this from its constructor.
        /// </summary>
        internal static bool initialize()
        {
            return _cxcInitialize(CXC.VERSION);
        }

        internal static bool terminate()
        {
            return cxcTerminate();
        }

        internal static bool disconnect()
        {
            return cxcDisconnect();
        }

        internal static bool connect(string ipAddress)
        {
            return cxcConnect(ipAddress);
        }

        /// <summary>
        /// Returns the raw native result: either a negative CXC.Result code or a mask of
        /// CXC.Constants flags. The list is cleared first and then holds nbStates records, decoded
        /// even when the result is negative.
        /// </summary>
        internal static int getStates(ref List<CXC.ChannelState> channelStateList)
        {
            channelStateList.Clear();

            // Room for 20 bytes per channel for MaxChannels (64) channels, 1280 bytes in all.
            byte[] stateBuffer = new byte[20 * CXC.MaxChannels];
            int nbStates = CXC.MaxChannels;
            int result = (int)cxcGetStates(stateBuffer, out nbStates, 0);

            int ixByte = 0;
            // fillFrom returns the next offset, so record i starts at byte 16 * i.
            for (int i = 0; i < nbStates; i++)
            {
                CXC.ChannelState channelState = new CXC.ChannelState();
                ixByte = channelState.fillFrom(stateBuffer, ixByte);

                channelStateList.Add(channelState);
            }

            return result;
        }

        /// <summary>
        /// Clears the list and decodes nbFormats records of seven 4-byte fields each, so record i
        /// starts at byte 28 * i. The bool result is returned, but the list is filled either way.
        /// </summary>
        internal static bool getFormats(ref List<CXC.ChannelFormat> channelFormatList)
        {
            channelFormatList.Clear();

            // 32 bytes per channel for 64 channels, 2048 bytes in all.
            byte[] formatBuffer = new byte[32 * CXC.MaxChannels];
            int nbFormats = CXC.MaxChannels;
            bool result = cxcGetFormats(formatBuffer, out nbFormats, 0);

            int ixByte = 0;
            for (int i = 0; i < nbFormats; i++)
            {
                CXC.ChannelFormat channelFormat = new CXC.ChannelFormat();
                channelFormat._maskValid = BitConverter.ToInt32(formatBuffer, ixByte);
                ixByte += 4;
                channelFormat._maskChanged = BitConverter.ToInt32(formatBuffer, ixByte);
                ixByte += 4;
                // The int is cast to CXC.Format with no range check. A value outside the enum
                // reaches initChannel, which throws for it when the change mask is set.
                channelFormat._eType = (CXC.Format)BitConverter.ToInt32(formatBuffer, ixByte);
                ixByte += 4;
                channelFormat._scaleMin = BitConverter.ToSingle(formatBuffer, ixByte);
                ixByte += 4;
                channelFormat._scaleMax = BitConverter.ToSingle(formatBuffer, ixByte);
                ixByte += 4;
                channelFormat._threshold1 = BitConverter.ToSingle(formatBuffer, ixByte);
                ixByte += 4;
                channelFormat._threshold2 = BitConverter.ToSingle(formatBuffer, ixByte);
                ixByte += 4;

                channelFormatList.Add(channelFormat);
            }

            return result;
        }

        /// <summary>
        /// The native return value is ignored. Whatever integer comes back through the out
        /// parameter is cast, so an unlisted value yields an unnamed SessionsState.
        /// </summary>
        internal static CXC.SessionsState getSessionState()
        {
            int sessionState = (int)CXC.SessionsState.UNKNOWN;
            cxcGetSessionState(out sessionState);

            return (CXC.SessionsState)sessionState;
        }

        /// <summary>
        /// Same pattern as getSessionState, applied to the session mode.
        /// </summary>
        internal static CXC.SessionMode getSessionMode()
        {
            int sessionMode = (int)CXC.SessionMode.UNKNOWN;
            cxcGetSessionMode(out sessionMode);

            return (CXC.SessionMode)sessionMode;
        }

        /// <summary>
        /// Success means a native result of zero or more. buffer is always allocated with nbRead
        /// elements, so on failure the caller gets an array of zeros sized by whatever count came
        /// back.
        /// </summary>
        internal static bool getActionData(int ixChannel, out float[] buffer, ref int nbRead, ref int nbLost)
        {
            // 30000 bytes hold at most 7500 four-byte floats.
            const short BufferSize = 30000;
            byte[] bufferByte = new byte[BufferSize];

            bool result = (int)cxcGetActionData(ixChannel, BufferSize, bufferByte, out nbRead, out nbLost) >= 0;
            
            buffer = new float[nbRead];
            if (result)
            {
                const int dataSizeInBytes = 0x04;                                                               // sizeof(float)
                for (int i = 0; i < nbRead; i++)
                {
                    // Sample i sits at bytes 4*i to 4*i+3; for example, the third sample is read
                    // from offset 8.
                    buffer[i] = BitConverter.ToSingle(bufferByte, i * dataSizeInBytes);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the native client id, or -1 when the native result is negative.
        /// </summary>
        internal static int getClientId()
        {
            int weldezoClientId = 0;
            bool result = (int)cxcGetClientId(out weldezoClientId) >= 0;
            if (result)
            {
                return weldezoClientId;
            }
            else
            {
                return -1;
            }
        }

        #endregion Private Class Methods

    }
}
