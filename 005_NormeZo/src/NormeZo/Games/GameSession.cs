namespace NormeZo.Games
{
    /// <summary>
    /// A GameSession object represents an ingame-progress.
    /// </summary>
    public class GameSession
    {
        /// <summary>
        /// AllActors starts as an empty collection, so code that reads a fresh session gets an
        /// object rather than null.
        /// </summary>
        public GameSession() {
            this.AllActors = new AllActors();
        }
        /// <summary>
        /// ID used for internal management
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// Reference to the client.
        /// </summary>
        public long ClientID { get; set; }
        /// <summary>
        /// Game title.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Points achieved.
        /// </summary>
        public int Points { get; set; }
        /// <summary>
        /// The amount of time the player used to clear the game.
        /// </summary>
        public GameTime PlayedTime { get; set; }
        /// <summary>
        /// Is used to count the amount of milliseconds the game was running.
        /// </summary>
        public long PlayedMilliseconds { get; set; }
        /// <summary>
        /// Holds the ID of a related session record; zero means none has been set.
        /// </summary>
        public long AssociatedSessionID { get; set; }
        /// <summary>
        /// Free-form option text saved with the session, for example the XML written by an advanced
        /// options panel.
        /// </summary>
        public string Options { get; set; }
        public AllActors AllActors { get; set; }
    }
}
