using System;
using Logging;

namespace Obrotro.Utils
{
    /// <summary>
    /// The audio library's logger; every entry goes to the tool's incident log.
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// The tool reaches this logger only through this one shared instance, because the
        /// constructor is private.
        /// </summary>
        public static Logger Instance { get; } = new Logger();

        private Logger()
        {
        }

        public void TraceDebug(string format, params object[] args)
        {
            IncidentLog.AddVerbose(nameof(Obrotro), format, args);
        }

        public void TraceError(string format, params object[] args)
        {
            IncidentLog.AddError(nameof(Obrotro), format, args);
        }

        public void TraceException(Exception exception, string format, params object[] args)
        {
            IncidentLog.AddError(nameof(Obrotro), format, args);
            // An exception is logged as two entries: first the formatted error, then the exception
            // itself.
            IncidentLog.AddException(nameof(Obrotro), exception);
        }
    }
}
