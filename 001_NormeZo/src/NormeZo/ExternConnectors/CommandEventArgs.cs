using System;
using System.Linq;

namespace NormeZo.ExternConnectors
{
    /// <summary>
    /// Describes a command received on the command link. Content is the raw tag for simple
    /// commands, and the text inside the tags for OptionsToClient.
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        /// <summary>
        /// Data retuning from the MBP "playBalance" mode
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// None is the default value, and no code path here raises an event with it.
        /// </summary>
        public enum Type
        {
            None,
            Start,
            Stop,
            OptionsToServer,
            OptionsToClient,
            ScoreToServer,
            Exit,
            // The names the server side (TcpIpGameServer, TcpIpGame) uses. A start that the game
            // sends to the server asks NormeZo to begin a new game.
            NONE = None,
            START = Start,
            STOP = Stop,
            NEWGAME = Start
        }

        /// <summary>
        /// CommandEventArgs constructor
        /// </summary>
        /// <param name="command"></param>
        /// <param name="content"></param>
        public CommandEventArgs(Type command, string content)
        {
            this.Content = content;
            this.Command = command;
        }

        public Type Command { get; private set; }
    }
}
