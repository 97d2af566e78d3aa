// Part of the ZukorFeedback stand-in (see ZukorFeedbackSystem.cs): the library's names.
namespace ZukorFeedback
{
    public static class ZukorGlobals
    {
        public delegate void Event_String(string entry);

        public enum SystemID
        {
            NORMEZO
        }

        public enum SourceID
        {
            BALANCE_X,
            BALANCE_Y,
            BALANCE_X_C,
            BALANCE_Y_C
        }

        /// <summary>
        /// The library is called with two spellings of the same states.
        /// </summary>
        public enum Status
        {
            Start,
            Pause,
            Stop,
            Exit,
            RemoteOver,
            START = Start,
            PAUSE = Pause,
            STOP = Stop,
            EXIT = Exit,
            REMOTEOVER = RemoteOver
        }
    }
}
