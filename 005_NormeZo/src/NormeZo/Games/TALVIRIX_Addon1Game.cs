using System.Resources;
using System.Windows.Forms;

namespace NormeZo.Games
{
    /// <summary>
    /// Represents the core of a complete training game.
    /// A valid game ...
    /// - has a constructor with no arguments
    /// - is a subclass of BBGame
    /// </summary>
    internal abstract class MBP_Addon1Game : BBGame
    {
        /// <summary>
        /// Nothing calls pause; the games that do not override it keep running.
        /// </summary>
        public override void pause()
        {
        }

        /// <summary>
        /// Spielspezifische aktuelle Zeit auf dem Feld.
        /// </summary>
        public GameTime TimeOnField
        {
            get;
            protected set;
        }

        /// <summary>
        /// Spielspezifische aktuelle Zeit neben dem Feld.
        /// </summary>
        public GameTime TimeOffField
        {
            get;
            protected set;
        }

        /// <summary>
        /// Spielspezifische aktuelle Gesamtzeit.
        /// </summary>
        public GameTime TotalTime
        {
            get;
            protected set;
        }
    }
}
