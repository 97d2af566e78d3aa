namespace NormeZo
{
    /// <summary>
    /// Flags of the exchange with the Melvaria connector that are stored in a session's
    /// SESSIONTYPE mask.
    /// </summary>
    public static class MelvariaController
    {
        /// <summary>
        /// Bits above the TypeModifier bits (1, 2, 4, 8), so they never collide with them.
        /// </summary>
        [System.Flags]
        public enum ScriptTypeFlags
        {
            /// <summary>Session of a balance meditation test: kept out of the session list.</summary>
            IsBalanceMeditationFlag = 16
        }
    }
}
