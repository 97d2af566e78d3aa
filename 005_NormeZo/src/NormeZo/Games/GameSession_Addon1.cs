namespace NormeZo.Games
{
    /// <summary>
    /// Defines parameters specific to only very special games that do not apply to the majority of the games.
    /// </summary>
    public class GameSession_Addon1: GameSession
    {
        /// <summary>
        /// Holds custom game-specific data that you want to pass on.
        /// </summary>
        public string GameSpecificData
        {
            get;
            set;
        }
    }
}
