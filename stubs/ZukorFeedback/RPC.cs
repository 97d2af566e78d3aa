// Part of the ZukorFeedback stand-in (see ZukorFeedbackSystem.cs).
using System;

namespace ZukorFeedback
{
    /// <summary>
    /// A named call a game can make into the host; Args holds the call's arguments (object[]).
    /// </summary>
    public class RPC
    {
        public RPC(string name, Action<RPC> function)
        {
            Name = name;
            Function = function;
        }

        internal string Name { get; private set; }

        internal Action<RPC> Function { get; private set; }

        public object Args { get; internal set; }
    }
}
