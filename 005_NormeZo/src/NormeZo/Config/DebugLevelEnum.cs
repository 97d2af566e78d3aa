namespace NormeZo.Config
{
    /// <summary>
    /// Log levels (cast to int) for Helper.Auxiliary.WriteLine: errors are printed by default
    /// (level 10), call traces only after logPrintInit with 11 or more.
    /// </summary>
    public enum DebugLevelEnum
    {
        InformationalError = 1,
        CallTracing = 11
    }
}
