/*
 * Writes timestamped lines through System.Diagnostics.Trace. Start writes a banner with the local
 * start time and a header. Each Add method formats its message and passes it to Write under a kind
 * tag, and Stop writes a closing entry and flushes. VerboseEnabled is shared state that gates only
 * AddVerbose. Formatting uses the invariant culture, while timestamps use local time.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Logging
{
    /// <summary>
    /// The tool's incident log. Every entry goes through System.Diagnostics.Trace, so it reaches
    /// whichever listeners the caller has added (the bootstrapper adds the log file).
    /// </summary>
    public static class IncidentLog
    {
        /// <summary>
        /// Verbose entries are written only while LogManager has logging enabled.
        /// </summary>
        internal static bool VerboseEnabled { get; set; }

        public static void Start(string header)
        {
            // Entries written after Start are flushed to the listeners at once; before Start,
            // AutoFlush keeps whatever value it had.
            Trace.AutoFlush = true;
            Trace.WriteLine(string.Empty);
            Trace.WriteLine(new string('=', 80));
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Log started {0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));
            // A null header still writes a blank line.
            Trace.WriteLine(header ?? string.Empty);
            Trace.WriteLine(new string('=', 80));
        }

        public static void Stop()
        {
            Write("INFO", "IncidentLog", "Log stopped");
            // Pushes out anything still buffered, which matters when Start never turned AutoFlush
            // on.
            Trace.Flush();
        }

        public static void AddInfo(Type source, string message)
        {
            // A null Type gives an empty source field, as in "[INFO] : text".
            Write("INFO", source?.Name, message);
        }

        public static void AddInfo(string source, string format, params object[] args)
        {
            Write("INFO", source, Format(format, args));
        }

        public static void AddWarning(string source, string format, params object[] args)
        {
            Write("WARNING", source, Format(format, args));
        }

        public static void AddError(string source, string format, params object[] args)
        {
            Write("ERROR", source, Format(format, args));
        }

        public static void AddVerbose(string source, string format, params object[] args)
        {
            // Checked on each call, so the message is not even formatted while verbose logging is
            // off.
            if (VerboseEnabled)
            {
                Write("VERBOSE", source, Format(format, args));
            }
        }

        public static void AddException(string source, Exception exception)
        {
            // Exception.ToString includes the type, message, stack trace and inner exceptions, so
            // one entry can span many lines.
            Write("EXCEPTION", source, exception?.ToString());
        }

        private static string Format(string format, object[] args)
        {
            // Without arguments the text is used as it stands, so braces need no escaping:
            // AddInfo("x", "{0}") writes "{0}", and with argument "a" it writes "a".
            return (args == null || args.Length == 0) ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static void Write(string kind, string source, string message)
        {
            // After the timestamp to the millisecond comes the kind in brackets, then source and
            // message, as in "[ERROR] Net: timeout".
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, kind, source, message));
        }
    }
}
