using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BrandingHelper;
using GalretiaUtility;
using DiagnosticTool.CLI;
using DiagnosticTool.Properties;
using Logging;
using Galmezo.Common;

namespace DiagnosticTool
{

    public class DiagnosticToolBootstrapper
    {
        private const int ATTACH_PARENT_PROCESS = -1;
        private static bool consoleAttached = false;
        private static bool collectingCompleted = false;
        /// <summary>
        /// Read by the wait loop on the main thread and written by pipe callbacks and OnExit, hence
        /// volatile plus the lock on writes.
        /// </summary>
        private static volatile bool keepAlive = false;
        private static readonly object keepAliveLock = new object();

        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll")]
        private static extern bool FreeConsole();

        /// <summary>
        /// Runs the tool in windowed or command-line mode, enforcing a single running copy. The
        /// incident log is always stopped on the way out, even after an error.
        /// </summary>
        public static void RunDiagnosticTool(string[] args, Action<string> onRecevingFileName)
        {
            try
            {
                string incidentLogHeader = string.Empty;
                // Check if running in CLI mode
                bool hasCommandLineArgs = args != null && args.Length > 0;
                bool hasShowOutput = hasCommandLineArgs && Array.Exists(args, a =>
                    string.Equals(a, "-showoutput", StringComparison.OrdinalIgnoreCase));

                // Attach console IMMEDIATELY if showOutput is requested
                if (hasShowOutput && !consoleAttached)
                {
                    // The console is attached before any logging so that early output and errors
                    // reach the parent console.
                    AttachConsole(ATTACH_PARENT_PROCESS);
                    consoleAttached = true;
                }

                // Initialize confirmation dialog immediately so that GetIncidentLogHeader errors
                // (e.g. elevation API failure) don't fall through to the MessageBox catch handler
                // on the command line when -showoutput is present.
                ConfirmationDialogFactory.Current = ConfirmationDialogFactory.Create(
                    hasCommandLineArgs
                        ? (hasShowOutput ? ConfirmationDialogKind.Console : ConfirmationDialogKind.AlwaysYes)
                        : ConfirmationDialogKind.MessageBox);

                try
                {
                    incidentLogHeader = GetIncidentLogHeader();
                }
                finally
                {
                    // The log is started in finally so the incident log is open even when the
                    // header could not be built; the header is then empty.
                    Trace.Listeners.Add(new TextWriterTraceListener(StaticMethods.DiagnosticToolLogFilePath, "IncidentLog"));
                    IncidentLog.Start(incidentLogHeader);
                }
                using (ControlSingleInstance controlSingleInstance = new ControlSingleInstance())
                {
                    if (controlSingleInstance.IsFirstInstance)
                    {
                        StaticMethods.Init();

                        // Fix for Win32 error 1026: Register CodePages encoding provider
                        // This must be done before any process execution that uses non-UTF-8 encodings
                        // (including command-line commands with encoding parameters like gpresult -r)
                        // to avoid ArgumentException (Error 1026) when accessing StandardOutput.
                        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

                        // Recorded before the pipe server starts, so a later second copy can tell
                        // whether to forward its arguments or just report that the tool is
                        // running.
                        controlSingleInstance.IsFirstInstanceUIBased = !hasCommandLineArgs;

                        // Process command-line arguments (console mode)
                        if (hasCommandLineArgs)
                        {
                            // First instance in CLI mode - start pipe server and process args
                            using (var argsService = new CLI.CLArgumentsPassingService())
                            {
                                // Arguments forwarded by a second copy run through the same
                                // processing, so they can change keepAlive or exit the process.
                                argsService.ArgumentsReceived += (receivedArgs) =>
                                {
                                    ConsoleLogger.Log($"\nReceived arguments from second instance: {string.Join(" ", receivedArgs)}");
                                    ProcessCommandLineArguments(receivedArgs);
                                };
                                argsService.StartListening();

                                // Set up CLI exit handler to stop tracing and exit the process
                                CommandProcessor.OnExit = () =>
                                {
                                    try
                                    {
                                        // Stop the trace session gracefully (don't wait, just signal completion)
                                        Tracing.Instance.StopActiveTrace();
                                    }
                                    catch (Exception exp)
                                    {
                                        // Environment.Exit in finally ends the process even if
                                        // stopping the trace throws.
                                        IncidentLog.AddException($"{nameof(DiagnosticToolBootstrapper)}.{nameof(CommandProcessor.OnExit)}", exp);
                                    }
                                    finally
                                    {
                                        // Environment.Exit skips the outer finally, so its work is
                                        // done here, before keepAlive lets the main thread go on.
                                        StaticMethods.Stop();
                                        IncidentLog.Stop();

                                        // Set keepAlive to false to allow process exit
                                        lock (keepAliveLock)
                                        {
                                            keepAlive = false;
                                        }
                                        Environment.Exit(0);
                                    }
                                };
                                // Process arguments only after the pipe listener and OnExit are in
                                // place, so commands that arrive during processing are handled.
                                ProcessCommandLineArguments(args);

                                // Keep process alive only for long-running tracing command
                                if (keepAlive)
                                {
                                    ConsoleLogger.Log("Process will stay alive to continue tracing. Use stop tracing command to exit.");
                                    // Polls every 500 ms until StopTracing arrives by pipe or
                                    // OnExit runs; OnExit exits the process directly instead.
                                    while (keepAlive)
                                    {
                                        Thread.Sleep(500);
                                    }

                                    // Tracing stopped, exit process cleanly
                                    ConsoleLogger.Log("Tracing stopped. Exiting process.");
                                    if (consoleAttached)
                                    {
                                        Console.Out.Flush();
                                        Console.Error.Flush();
                                        FreeConsole();
                                    }
                                }
                                // Command-line mode never goes on to build the window.
                                return;
                            }
                        }

                        // Console UI not SET, Default, UI Based
                        controlSingleInstance.IsFirstInstanceUIBased = true;
                        // Reset here because the earlier choice may have been Console or
                        // AlwaysYes.
                        ConfirmationDialogFactory.Current = ConfirmationDialogFactory.Create(ConfirmationDialogKind.MessageBox);

                        // Normal UI mode
                        SetProcessDPIAware();
                        Application.EnableVisualStyles();
                        Application.SetHighDpiMode(HighDpiMode.SystemAware);

                        // With no callback the form runs as the main window; otherwise it is shown
                        // modally and the chosen directory is passed back.
                        if (onRecevingFileName == null)
                        {
                            Application.SetCompatibleTextRenderingDefault(false);
                            DiagnosticToolForm diagnosticToolForm = new DiagnosticToolForm();

                            // Set up CLI exit handler to properly close the UI form
                            CommandProcessor.OnExit = () =>
                            {
                                // BeginInvoke moves the close onto the UI thread, because OnExit
                                // can be raised from another thread.
                                diagnosticToolForm.BeginInvoke(new Action(diagnosticToolForm.Close));
                            };

                            Application.Run(diagnosticToolForm);
                            return;
                        }

                        // Show diagnostic tool form and wait for user response (pandemic site scan case)
                        DiagnosticToolForm diagnosticToolDialog = new DiagnosticToolForm() { StartPosition = FormStartPosition.CenterParent };

                        // Set up CLI exit handler to properly close the UI form
                        CommandProcessor.OnExit = () =>
                        {
                            diagnosticToolDialog.BeginInvoke(new Action(diagnosticToolDialog.Close));
                        };

                        string scanDirectory = diagnosticToolDialog.ShowDialog(true);
                        onRecevingFileName?.Invoke(scanDirectory);
                        return;
                    }

                    // Second instance handling
                    if (hasCommandLineArgs)
                    {
                        // A windowed first copy has no pipe listener, so arguments are forwarded
                        // only when the first copy is in command-line mode.
                        if (controlSingleInstance.IsFirstInstanceUIBased == false)
                        {
                            // The first instance is running in CLI mode, so send the command line arguments to it
                            // and let it process them.
                            // If connecting to named pipe fails exit.
                            if (CLArgumentsPassingService.SendArgumentsToFirstInstance(args))
                            {
                                return;
                            }

                            // Failed to send arguments to the first instance.
                            // Log and exit.
                            ConsoleLogger.Log($"Failed to send arguments to running instance {BrandingHelper.BrandingHelper.BrandName}.");
                            return;
                        }

                        // Fall through to notify that tool is already running
                    }

                    // Reached by a second windowed launch, or by a command-line launch while the
                    // first copy is windowed.
                    ConfirmationDialogFactory.Current.Notify(Resources.ToolAlreadyRunningString);
                }
            }
            catch (Exception exp)
            {
                IncidentLog.AddException(MethodBase.GetCurrentMethod().Name, exp);
                // Uses whichever dialog is current, so errors in command-line mode are logged or
                // suppressed rather than shown in a message box.
                ConfirmationDialogFactory.Current.Notify("An error occurred while running the diagnostic tool. Details have been logged.");
                return;
            }
            finally
            {
                // Runs on every path, including the early returns. Environment.Exit skips it, so
                // the two places that call it do this work first.
                StaticMethods.Stop();
                IncidentLog.Stop();
            }
        }

        /// <summary>
        /// Builds the header with the key information for the diagnostic tool incident log
        /// </summary>
        private static string GetIncidentLogHeader()
        {
            IFormatProvider culture = CultureInfo.InvariantCulture;
            string message = "{0} Version: {1}{2}\r\n.Net Runtime: {3}";
            return string.Format(culture, message, StaticMethods.AssemblyName, StaticMethods.AssemblyFileVersion,
                GalretiaUtils.IsAdministrator() ? string.Empty : " Non-Admin User", Environment.Version);
        }

        private static void ProcessCommandLineArguments(string[] args)
        {
            CommandProcessor processor = new CommandProcessor();
            // This runs for the first copy's own arguments and for forwarded ones, so -showoutput
            // from a later launch can attach the console too.
            CommandLine commandLine = new CommandLineParser().ParseArgs(args);

            // If showOutput is specified, attach console
            if (commandLine.ShowOutput && !consoleAttached)
            {
                AttachConsole(ATTACH_PARENT_PROCESS);
                consoleAttached = true;
            }

            // Initialize confirmation dialog with the correct properties from command-line args
            ConfirmationDialogFactory.Current = ConfirmationDialogFactory.Create(commandLine.ShowOutput ?
                ConfirmationDialogKind.Console : ConfirmationDialogKind.AlwaysYes);

            ConsoleLogger.Log($"\nCommandLine Arguments received: {string.Join(" ", args)}");
            processor.ProcessCommandLine(commandLine);

            // For StartTracing action, keep the process alive (blocking)
            if (commandLine.Action == CommandLineAction.StartTracing)
            {
                lock (keepAliveLock)
                {
                    keepAlive = true;
                }
            }
            else if (commandLine.Action == CommandLineAction.StopTracing)
            {
                lock (keepAliveLock)
                {
                    keepAlive = false;
                }
            }
            else if (commandLine.Action == CommandLineAction.Exit)
            {
                // Do not need to wait for exit. Process is already shutting down
                ;
            }
            else
            {
                bool exitNow = false;
                lock (keepAliveLock)
                {
                    // If no StartTracing, check if we can exit now
                    if (!keepAlive && commandLine.Action != CommandLineAction.Invalid)
                    {
                        collectingCompleted = true;
                        exitNow = true;
                    }
                }

                // For non-StartTracing actions, exit immediately after processing
                if (exitNow && consoleAttached)
                {
                    Console.Out.Flush();
                    Console.Error.Flush();
                    FreeConsole();
                    consoleAttached = false;
                    StaticMethods.Stop();
                    IncidentLog.Stop();
                    Environment.Exit(0);
                }
            }
        }
    }
}
