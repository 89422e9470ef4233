/*
 * Carries out one parsed command against the tracing engine while tracking whether a tracing
 * session is open. ProcessCommandLine first checks the action against that state, then dispatches
 * to help, collection, start, stop or exit, and finally reports the saved file path. The session
 * flag and the output directory given at start are static, so every instance and every thread
 * share one session, each value guarded by its own lock. StartTracing records the directory and
 * opens the session; StopTracing later reads the directory, saves there and clears both.
 */
using Galmezo.BusinessLogic;
using System;

namespace DiagnosticTool.CLI
{
    public class CommandProcessor
    {
        /// <summary>
        /// Static so a command handled by any CommandProcessor instance sees the same session; read
        /// and written only under tracingStateLock.
        /// </summary>
        static bool isTracingActive = false;
        static readonly object tracingStateLock = new object();
        /// <summary>
        /// Directory given with -starttracing, or null; it takes priority over the -dir of the stop
        /// command.
        /// </summary>
        static string startTracingDestinationPath = null;
        static readonly object startTracingPathLock = new object();

        /// <summary>
        /// Called when a graceful shutdown is requested (-exit command).
        /// The owning process should set this to its form-close logic.
        /// </summary>
        public static Action OnExit { get; set; }

        public void ProcessCommandLine(CommandLine commandLine)
        {
            string savedFilePath = string.Empty;
            try
            {
                // An invalid transition returns here, but the finally block still runs, so a
                // rejected StopTracing also disables logging.
                if (!ValidateCommandForCurrentState(commandLine.Action))
                {
                    return; // Error already logged
                }

                switch (commandLine.Action)
                {
                    case CommandLineAction.ShowHelp:
                        ShowHelp();
                        break;
                    case CommandLineAction.CollectExisting:
                        // Example: -collectexisting without -dir saves to the current user's
                        // Desktop.
                        savedFilePath = CollectExistingLogs(commandLine.DestinationPath ?? DefaultPath);
                        break;
                    case CommandLineAction.StartTracing:
                        StartTracing(commandLine.LogLevel, commandLine.DestinationPath);
                        break;
                    case CommandLineAction.StopTracing:
                        // Directory priority: the one stored by StartTracing, then this call's
                        // -dir, then the Desktop; e.g. starting with -dir=C:\A and stopping with
                        // -dir=C:\B saves to C:\A.
                        savedFilePath = StopTracing(GetStartTracingDestinationPath() ?? commandLine.DestinationPath ?? DefaultPath);
                        break;
                    case CommandLineAction.Exit:
                        ExitApplication();
                        break;
                    default:
                        ConsoleLogger.Log("Invalid Commandline!.");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from StopTracing after it has already cleared the
                // session, is only logged and never reaches the caller.
                ConsoleLogger.Log("Error occurred while collecting logs: " + ex.Message);
            }
            finally
            {
                // Runs for every StopTracing request, whether it succeeded, failed or was rejected
                // by validation.
                if (commandLine.Action == CommandLineAction.StopTracing)
                {
                    LogManager.DisableLogging();
                }
            }

            // SaveFile returns an empty string on failure, so nothing is printed then; help, start
            // and exit never set the path.
            if (!string.IsNullOrEmpty(savedFilePath))
            {
                ConsoleLogger.Log("Log file saved at: " + savedFilePath);
            }
        }

        private bool IsTracingActive()
        {
            lock (tracingStateLock)
            {
                return isTracingActive;
            }
        }

        private void SetTracingActive(bool active)
        {
            lock (tracingStateLock)
            {
                isTracingActive = active;
            }
        }

        /// <summary>
        /// Allowed transitions: start only with no session, stop only with one, collect only with
        /// none, exit only if OnExit is set or a session is open. Help and any other action pass,
        /// the latter reaching the default branch.
        /// </summary>
        private bool ValidateCommandForCurrentState(CommandLineAction action)
        {
            switch (action)
            {
                case CommandLineAction.StartTracing:
                    if (IsTracingActive())
                    {
                        ConsoleLogger.Log("Error: Tracing is already active. Use -stoptracing to stop the current trace session.");
                        return false;
                    }
                    break;

                case CommandLineAction.StopTracing:
                    if (!IsTracingActive())
                    {
                        ConsoleLogger.Log("Error: No active tracing session. Use -starttracing to start a trace session first.");
                        return false;
                    }
                    break;

                case CommandLineAction.CollectExisting:
                    if (IsTracingActive())
                    {
                        ConsoleLogger.Log("Error: Cannot collect existing logs while tracing is active. Use -stoptracing to stop and collect logs.");
                        return false;
                    }
                    break;

                case CommandLineAction.Exit:
                    // With neither an exit handler nor a session there is nothing to close, so
                    // -exit is refused.
                    if (OnExit == null && !IsTracingActive())
                    {
                        ConsoleLogger.Log("Error: DiagnosticTool is not running. -exit is only valid when the tool has an active session.");
                        return false;
                    }
                    break;
                case CommandLineAction.ShowHelp:
                    // Help is always valid
                    break;
            }

            return true;
        }

        void ShowHelp()
        {
            string helpText = GetHelpText();
            ConsoleLogger.Log(helpText);
        }

        void ExitApplication()
        {
            ConsoleLogger.Log("Exiting DiagnosticTool...");
            // Only logs when OnExit is null, which validation allows only while a session is open;
            // the session flag is left unchanged.
            OnExit?.Invoke();
        }

        string CollectExistingLogs(string destinationPath)
        {
            ConsoleLogger.Log("Collecting existing logs...");
            // Collect runs before SaveFile, the same order StopTracing uses.
            Tracing.Instance.Collect();
            return SaveFile(destinationPath);
        }

        void StartTracing(int logLevel, string destinationPath)
        {
            lock (startTracingPathLock)
            {
                // Null is stored as well, so a start without -dir lets the stop command's -dir or
                // the Desktop decide.
                startTracingDestinationPath = destinationPath;
            }
            LogManager.EnableLogging();
            string traceLevel = GetTraceLevelFromCommandLine(logLevel);
            ConsoleLogger.Log($"Started tracing with {traceLevel} trace level...");
            ConsoleLogger.Log("Reproduce the issue to collect the latest logs...");
            // The level is applied before StartStopLogging, the same call StopTracing makes to end
            // the session.
            Tracing.Instance.SettingsChanged(traceLevel);
            Tracing.Instance.StartStopLogging();

            // Marked active only after the engine calls return; if one of them throws, the session
            // stays inactive.
            SetTracingActive(true);
            ConsoleLogger.Log("Log collection in progress...");
            ConsoleLogger.Log("Press Enter to continue to the next prompt, then use the stop tracing command to stop tracing and collect the logs.");
        }

        /// <summary>
        /// Stops logging before collecting so the collected data is complete, then clears the
        /// session state even if stopping, collecting or saving failed.
        /// </summary>
        string StopTracing(string destinationPath)
        {
            ConsoleLogger.Log("Stop tracing...");
            try
            {
                Tracing.Instance.StartStopLogging();
                ConsoleLogger.Log("Collecting data to the logs file...");
                Tracing.Instance.Collect();
                return SaveFile(destinationPath);
            }
            finally
            {
                lock (startTracingPathLock)
                {
                    startTracingDestinationPath = null;
                }
                SetTracingActive(false);
            }
        }

        /// <summary>
        /// Evaluated on each use, giving the current user's Desktop folder.
        /// </summary>
        static string DefaultPath => Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        string GetStartTracingDestinationPath()
        {
            lock (startTracingPathLock)
            {
                return startTracingDestinationPath;
            }
        }

        string SaveFile(string destinationPath)
        {
            // SavedFilePath is read only when SaveFile reports success.
            bool saveStatus = Tracing.Instance.SaveFile(useDefaultLogName: true, destinationPath);
            string savedFilePath = string.Empty;
            if (saveStatus)
            {
                savedFilePath = Tracing.Instance.SavedFilePath;
            }
            else
            {
                ConsoleLogger.Log("Failed to save the log file. Please check the destination path and permissions.");
            }
            return savedFilePath;
        }
    
        
        /// <summary>
        /// ShowHelp logs the returned text whole; it documents the switches defined in Commands.
        /// </summary>
        string GetHelpText()
        {
            return @"DiagnosticTool - Command Line Interface
========================================

DESCRIPTION:
  Diagnostic Tool for collecting system logs and traces to help troubleshoot issues.
  Can run in GUI mode (default) or command-line mode for automation.

USAGE:
  DiagnosticTool.exe [COMMAND] [OPTIONS]

ACTIONS:
  -starttracing     Start a new diagnostic tracing session.
                    Keeps the process alive until -stoptracing or -exit is received.
                    Fails if a tracing session is already active.

  -stoptracing      Stop the active tracing session and save the collected logs.
                    Priority for output directory: path from -starttracing → -dir on
                    this call → Desktop.
                    Fails if no tracing session is currently active.

  -collectexisting  Collect logs from an existing session without starting new tracing.
                    Fails if a -starttracing session is currently active.

  -exit             Gracefully close DiagnosticTool, stopping any active tracing session
                    without saving logs. Sends the exit signal via IPC to the running
                    DiagnosticTool instance and returns once the signal is delivered.
                    Fails if no DiagnosticTool session is currently active.

  -h, -help         Show this help message.

OPTIONS:
  -loglevel=<level> Set trace log level:
                      0 = Low     (Basic information)
                      1 = Medium  (Default - Moderate detail)
                      2 = Verbose (Maximum detail for debugging)
                    Default: 1 (Medium). Only applies to -starttracing.

  -dir=<path>       Output directory for collected logs.
                    Default: User's Desktop folder.
                    Example: -dir=C:\DiagnosticLogs
                    Applies to: -starttracing, -stoptracing, -collectexisting.

  -showoutput       Display console output and user prompts.
                    Without this flag: runs silently (good for automation).
                    With this flag: shows progress and prompts for user interaction.

EXAMPLES:
  Basic Commands:
    DiagnosticTool.exe
      Launch GUI interface.

    DiagnosticTool.exe -help
      Show this help information.

  Tracing Workflow:
    DiagnosticTool.exe -starttracing -loglevel=2 -showoutput
      Start verbose tracing with console output. Reproduce the issue, then
      use -stoptracing to collect the logs.

    DiagnosticTool.exe -stoptracing -dir=C:\MyLogs
      Stop the active tracing session and save logs to C:\MyLogs.

  Cancel Tracing (Discard Logs):
    DiagnosticTool.exe -exit
      Gracefully stop an active tracing session without saving any logs.
      The running DiagnosticTool instance shuts down cleanly via IPC.

  Quick Collection:
    DiagnosticTool.exe -collectexisting
      Silently collect existing logs to Desktop.

    DiagnosticTool.exe -collectexisting -dir=D:\Support -showoutput
      Collect existing logs to D:\Support with progress display.

  Automation Examples:
    DiagnosticTool.exe -starttracing -loglevel=1 -dir=C:\AutoLogs
      Start medium-level tracing, save to C:\AutoLogs (silent mode).

    DiagnosticTool.exe -collectexisting -dir=%TEMP%\DiagLogs
      Collect logs to temporary directory (good for scripts).

NOTES:
  • -starttracing keeps the process alive; use -stoptracing or -exit from a
    separate process to end the session.
  • -exit discards the trace without saving — use -stoptracing to save logs.
  • -stoptracing uses the -dir path supplied to -starttracing when no -dir is
    given at stop time, falling back to the Desktop.
  • Log levels: higher numbers produce more detailed logs but larger files.
  • Silent mode (without -showoutput) is recommended for automated scripts.
  • All paths should be accessible and have write permissions.

For technical support or additional documentation, please contact your system administrator.";
        }

        string GetTraceLevelFromCommandLine(int logLevel)
        {
            // Converts the numeric level to the name of a CdfTraceLevel member by comparing it
            // against that enum's values; anything else, e.g. 7, logs a warning and gives
            // "Medium".
            var traceLevel = CdfTraceLevel.Medium.ToString(); // Default to Medium

            if (logLevel == (int)CdfTraceLevel.Low)
            {
                traceLevel = CdfTraceLevel.Low.ToString();
            }
            else if (logLevel == (int)CdfTraceLevel.Medium)
            {
                traceLevel = CdfTraceLevel.Medium.ToString();
            }
            else if (logLevel == (int)CdfTraceLevel.Verbose)
            {
                traceLevel = CdfTraceLevel.Verbose.ToString();
            }
            else
            {
                ConsoleLogger.Log($"Invalid log level: {logLevel}. Defaulting to Medium level.");
                traceLevel = CdfTraceLevel.Medium.ToString();
            }
            return traceLevel;
        }

    }
}
