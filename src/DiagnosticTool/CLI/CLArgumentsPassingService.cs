/*
 * Lets a later launch of the tool hand its command-line arguments to an instance that is already
 * running, over a local named pipe. StartListening starts a background loop. Each pass creates a
 * pipe server instance, waits for one client, checks the client's process, reads a JSON string
 * array to end of stream and raises ArgumentsReceived, then disposes the instance and repeats. The
 * static SendArgumentsToFirstInstance is the client side: it connects by the same pipe name,
 * writes the JSON and closes. Dispose cancels the loop and releases the current pipe instance,
 * which the loop and Dispose share through one field.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using CtxUtility;
using Newtonsoft.Json;

namespace DiagnosticTool.CLI
{
    public class CLArgumentsPassingService : IDisposable
    {
        /// <summary>
        /// Fixed name used by both the server loop and SendArgumentsToFirstInstance; the two sides
        /// find each other only because they agree on it.
        /// </summary>
        private const string PipeName = "DiagnosticTool_80c95f4a-f93b-4a73-a457-f1dc63b3f855";
        private NamedPipeServerStream pipeServer;
        private ClientValidator _clientValidator = new ClientValidator();
        private bool isDisposed = false;
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Raised on the thread-pool thread that runs the listener, once for each accepted message
        /// that is not empty.
        /// </summary>
        public event Action<string[]> ArgumentsReceived;

        public void StartListening()
        {
            cancellationTokenSource = new CancellationTokenSource();
            // The token comes from this new source, so Dispose can cancel the wait in
            // WaitForConnectionAsync.
            Task.Run(() => ListenForConnections(cancellationTokenSource.Token));
        }

        // Note: Do not use this Async function directly, as it will block the main thread.
        // Always use Task.Run when using this function
        private async Task ListenForConnections(CancellationToken cancellationToken)
        {
            // One pipe instance serves one client per pass. After cancellation the awaited wait
            // throws, the catch logs it, and this check ends the loop.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // A fresh ACL is built for every instance, allowing read and write to
                    // authenticated users and denying network logons.
                    var pipeSecurity = CreatePipeSecurity();
                    pipeServer = NamedPipeServerStreamAcl.Create(PipeName, PipeDirection.InOut, 
                        NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Message, PipeOptions.Asynchronous, 
                        4096, 4096, pipeSecurity);

                    await pipeServer.WaitForConnectionAsync(cancellationToken);

                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // The raw handle is needed by the native call that reports which process
                        // is on the other end of the pipe.
                        IntPtr clientHandle = pipeServer.SafePipeHandle.DangerousGetHandle();
                        ConsoleLogger.Log($"Client connected, client handle: {clientHandle}");
                        int clientProcessId = 0;

                        // If the client's process id cannot be read, the connection is dropped
                        // before any data is read and the loop waits for the next client.
                        if (!NativeMethods.GetNamedPipeClientProcessId(clientHandle, ref clientProcessId))
                        {
                            ConsoleLogger.Log($"Failed to get client process id for named pipe client handle: {clientHandle}");
                            if (pipeServer.IsConnected) { pipeServer.Disconnect(); }
                            pipeServer.Dispose();
                            continue;
                        }

                        string clientPath = null;
                        // The validator fills clientPath for the log line; any client it rejects
                        // is disconnected before its message is read.
                        if (!_clientValidator.IsClientValidSameExecutable(clientProcessId, ref clientPath))
                        {
                            ConsoleLogger.Log($"Invalid client connected (process ID: {clientProcessId}, path: {clientPath ?? "unknown"}), connection rejected.");
                            if (pipeServer.IsConnected) { pipeServer.Disconnect(); }
                            pipeServer.Dispose();
                            continue;
                        }

                        ConsoleLogger.Log($"Valid client connected (process ID: {clientProcessId}, path: {clientPath}), processing arguments.");

                        using (var reader = new System.IO.StreamReader(pipeServer))
                        {
                            // Reads until the client closes its end, which
                            // SendArgumentsToFirstInstance does by disposing its stream, so one
                            // connection carries one message. Disposing the reader also closes the
                            // pipe.
                            var message = await reader.ReadToEndAsync();
                            if (!string.IsNullOrEmpty(message))
                            {
                                // The payload must be a JSON array of strings, e.g.
                                // ["-stoptracing"]; malformed JSON throws into the catch below and
                                // the loop goes on.
                                string[] args = JsonConvert.DeserializeObject<string[]>(message);
                                ArgumentsReceived?.Invoke(args);
                            }
                        }
                    }

                    if (pipeServer.IsConnected) { pipeServer.Disconnect(); }
                    pipeServer.Dispose();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($@"Error in pipe server: {ex.Message}");
                }
            }
        }

        private PipeSecurity CreatePipeSecurity()
        {
            var sidNetworkUsers = new SecurityIdentifier(WellKnownSidType.NetworkSid, null);
            var sidAuthenticatedUsers = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

            var pipeSecurity = new PipeSecurity();

            // Deny network users
            var denyNetworkUsersRule = new PipeAccessRule(sidNetworkUsers, PipeAccessRights.FullControl, AccessControlType.Deny);

            var allowAccessRule = new PipeAccessRule(
                sidAuthenticatedUsers,
                PipeAccessRights.ReadData | //Permission to read data from the pipe.
                PipeAccessRights.WriteData | //Permission to write data to the pipe.
                PipeAccessRights.CreateNewInstance |
                PipeAccessRights.ReadExtendedAttributes |
                PipeAccessRights.WriteExtendedAttributes |
                PipeAccessRights.ReadAttributes | //Permission to read information about the pipe.
                PipeAccessRights.WriteAttributes |
                PipeAccessRights.ReadPermissions,
                AccessControlType.Allow);

            pipeSecurity.AddAccessRule(allowAccessRule);
            pipeSecurity.AddAccessRule(denyNetworkUsersRule);

            return pipeSecurity;
        }

        /// <summary>
        /// Returns false instead of throwing when no server accepts within 5000 ms or writing
        /// fails; disposing the writer and pipe is what ends the server's read.
        /// </summary>
        public static bool SendArgumentsToFirstInstance(string[] args)
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    pipeClient.Connect(5000);

                    using (var writer = new System.IO.StreamWriter(pipeClient))
                    {
                        string message = JsonConvert.SerializeObject(args);
                        writer.Write(message);
                        writer.Flush();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Failed to send arguments: {ex.Message}");
                return false;
            }
        }

        public void Dispose()
        {
            // Cancelling before disposing the pipe lets the pending wait end by cancellation; the
            // flag makes repeated calls do nothing.
            if (!isDisposed)
            {
                cancellationTokenSource?.Cancel();
                pipeServer?.Dispose();
                cancellationTokenSource?.Dispose();
                isDisposed = true;
            }
        }
    }
}
