/*
 * Declares the constants, enumerations and two record classes that mirror the native connection
 * client's data. ChannelState is decoded from a raw byte buffer by its own fillFrom, and
 * ChannelFormat is decoded field by field in the wrapper; each field takes four bytes, in
 * declaration order. The negative Result values are error codes. A non-negative result from the
 * state poll is read as a mask of the Constants bit flags.
 */
using System;


// =========================================================================================================================
// CLASS  CXC
// =========================================================================================================================
namespace DalteTix
{
    public class CXC
    {
        #region Constants

        public const int MaxChannels = 64;
        /// <summary>
        /// Evaluates to 0x300 (768); the wrapper passes it to the native initialize call.
        /// </summary>
        public const int VERSION = 0x100 * 3;

        #endregion Constants

        #region Public Enumerations

        /// <summary>
        /// Bit flags tested against a non-negative state-poll result. Several can be set in one
        /// result; for example, 0x81 carries both CXC_GOT_START and CXC_GOT_NEW_STATE.
        /// </summary>
        public enum Constants
        {
            CXC_GOT_NEW_STATE = (1 << 0),
            CXC_GOT_CLIENTID = (1 << 1),
            CXC_GOT_FORMAT = (1 << 2),
            CXC_MAX_ACTIONS = (1 << 3),
            CXC_GOT_START = (1 << 7),
            CXC_GOT_RESUME = (1 << 8),
            CXC_GOT_SESSION_STATE = (1 << 9),
            CXC_GOT_SESSION_MODE = (1 << 10),
            CXC_VERSION = 0x100,
        };

        internal enum Format
        {
            CXC_FORMAT_NONE = 0,
            CXC_FORMAT_BOOLEAN = 1,
            CXC_FORMAT_PERCENTAGE = 2,
            CXC_FORMAT_FULL = 3,
        }

        /// <summary>
        /// The wrapper treats native results of zero or more as success; the negative members name
        /// the failure cases that the poll loop switches on.
        /// </summary>
        public enum Result
        {
            CXC_E_SESS_PAUSED = -6,
            CXC_E_CONNECTION_LOST = -5,
            CXC_E_SESS_IN_PROGRESS = -4,
            CXC_E_NOT_CONNECTED = -3,
            CXC_E_NOT_INITIALIZED = -2,
            CXC_E_ERROR = -1,
            CXC_S_PENDING = 0
        }

        public enum SessionMode
        {
            UNKNOWN,
            RECORD,
            REPLAY
        }

        /// <summary>
        /// Native session states arrive as plain integers cast to this enum. Its numeric order
        /// differs from TSessionState, so the poll loop maps the values by name.
        /// </summary>
        public enum SessionsState
        {
            UNKNOWN,
            RUNNING,
            PAUSED,
            STOPPED,
            FROZEN
        }

        #endregion Public Enumerations


        // =====================================================================================================================
        // CLASS  ChannelState
        // =====================================================================================================================
        public class ChannelState
        {
            #region Private Data Members

            private float _vLast;
            private float _vMin;
            private float _vMax;
            /// <summary>
            /// Number of samples waiting for this channel. The poll loop skips the channel while
            /// this is zero and sets it back to zero once the samples are fetched.
            /// </summary>
            public int _nbSpan;

            #endregion Private Data Members


            #region Constructors

            public ChannelState()
            {
            }

            /// <summary>
            /// Copies all four fields, giving an independent snapshot.
            /// </summary>
            public ChannelState(ChannelState other)
            {
                _vLast = other._vLast;
                _vMin = other._vMin;
                _vMax = other._vMax;
                _nbSpan = other._nbSpan;
            }

            #endregion Constructors


            #region Private Class Methods

            /// <summary>
            /// Reads three floats and an int in machine byte order, starting at ixByte, and returns
            /// the index just past the 16-byte record. Calls therefore chain: a start of 0 returns
            /// 16, which is where the next record begins.
            /// </summary>
            internal int fillFrom(byte[] buffer, int ixByte)
            {
                _vLast = BitConverter.ToSingle(buffer, ixByte);
                ixByte += 4;
                _vMin = BitConverter.ToSingle(buffer, ixByte);
                ixByte += 4;
                _vMax = BitConverter.ToSingle(buffer, ixByte);
                ixByte += 4;
                _nbSpan = BitConverter.ToInt32(buffer, ixByte);
                ixByte += 4;

                return ixByte;
            }

            #endregion Private Class Methods

        }  // ChannelState


        // =====================================================================================================================
        // CLASS  ChannelFormat
        // =====================================================================================================================
        public class ChannelFormat
        {
            #region Public Data Members

            public int _maskValid;
            /// <summary>
            /// A nonzero value makes initChannel recompute the channel's sample rate; initChannel
            /// then sets it back to zero.
            /// </summary>
            public int _maskChanged;
            /// <summary>
            /// Selects how the scale fields are read; only CXC_FORMAT_FULL uses _scaleMin and
            /// _scaleMax directly.
            /// </summary>
            internal Format _eType;
            public float _scaleMin;
            public float _scaleMax;
            public float _threshold1;
            public float _threshold2;

            #endregion Public Data Members


            #region Constructors

            public ChannelFormat()
            {
            }

            public ChannelFormat(ChannelFormat other)
            {
                _maskValid = other._maskValid;
                _maskChanged = other._maskChanged;
                _eType = other._eType;
                _scaleMin = other._scaleMin;
                _scaleMax = other._scaleMax;
                _threshold1 = other._threshold1;
                _threshold2 = other._threshold2;
            }

            #endregion Constructors
        }  // ChannelFormat
    }
}
