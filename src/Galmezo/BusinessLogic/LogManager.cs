using Logging;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// Turns the incident log's verbose entries on for the length of a trace session.
    /// </summary>
    public static class LogManager
    {
        public static void EnableLogging()
        {
            IncidentLog.VerboseEnabled = true;
            IncidentLog.AddInfo(typeof(LogManager), "Verbose logging enabled");
        }

        public static void DisableLogging()
        {
            IncidentLog.AddInfo(typeof(LogManager), "Verbose logging disabled");
            IncidentLog.VerboseEnabled = false;
        }
    }
}
