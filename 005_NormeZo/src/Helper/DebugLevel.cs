namespace Helper
{
    /// <summary>
    /// Log levels for Auxiliary.WriteLine/logprint: a message is printed when its level is at
    /// most the level given to logPrintInit (10 by default).
    /// </summary>
    public static class DebugLevel
    {
        /// <summary> Traces of the input data module's channel handling (shown from level 11). </summary>
        public const int InputDataHandling = 11;
    }
}
