// Stand-in for System.IO.Pipes.NamedPipeServerStreamAcl, which net48 lacks. On Windows it creates
// the pipe with the given ACL through the PipeSecurity constructor; elsewhere (Mono has neither
// pipe ACLs nor message mode there) it creates it in byte mode without an ACL.
namespace System.IO.Pipes
{
    internal static class NamedPipeServerStreamAcl
    {
        public static NamedPipeServerStream Create(string pipeName, PipeDirection direction, int maxNumberOfServerInstances,
            PipeTransmissionMode transmissionMode, PipeOptions options, int inBufferSize, int outBufferSize, PipeSecurity pipeSecurity)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return new NamedPipeServerStream(pipeName, direction, maxNumberOfServerInstances, transmissionMode, options, inBufferSize, outBufferSize, pipeSecurity);
            }
            return new NamedPipeServerStream(pipeName, direction, maxNumberOfServerInstances, PipeTransmissionMode.Byte, options, inBufferSize, outBufferSize);
        }
    }
}
