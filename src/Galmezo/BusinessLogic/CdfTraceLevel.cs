namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// Trace levels. Low, Medium and Verbose are numbered as the command line numbers them;
    /// Level0 to Level2 are the names the collector level is read from, in the same order.
    /// </summary>
    public enum CdfTraceLevel
    {
        Low = 0,
        Medium = 1,
        Verbose = 2,
        Level0 = 10,
        Level1 = 11,
        Level2 = 12
    }
}
