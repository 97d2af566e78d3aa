// Part of the Candyland stand-in (see Game1.cs): the values the host and the game share.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Candyland
{
    /// <summary>
    /// The game's settings and results. A struct, because the host can copy it into a
    /// memory-mapped view; all values are static.
    /// </summary>
    public struct SharedData
    {
        public static int restingRadius;
        public static int camSpeed;
        public static int walkSpeed;
        public static int numCollectedChips;
        public static int totalScore;
        public static bool useSounds;
        public static bool isRunningGame;
        public static bool isExiting;
        public static string selectedLevel;
        public static CultureInfo culture;

        private static readonly List<string> _playedLevels = new List<string>();
        private static readonly List<string> _completedLevels = new List<string>();

        internal static void levelPlayed(string level)
        {
            if (level != null && !_playedLevels.Contains(level))
                _playedLevels.Add(level);
        }

        /// <summary>
        /// The completed levels, separated by commas.
        /// </summary>
        public static string getcompletedLevelsString()
        {
            return string.Join(",", _completedLevels);
        }

        /// <summary>
        /// The played levels, one Level element each.
        /// </summary>
        public static XElement getplayedlevelsXML()
        {
            return new XElement("Levels", _playedLevels.Select(l => new XElement("Level", l)));
        }
    }
}
