/*
 * Stand-in for the Windows functions DiagnosticTool.exe imports from kernel32.dll and user32.dll,
 * for running it under Mono on Linux. stubs/run builds it and loads it: LD_PRELOAD for kernel32
 * (Mono resolves kernel32.dll imports in its own process) and libuser32.so on LD_LIBRARY_PATH.
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <stdint.h>
#include <sys/socket.h>
#include <unistd.h>

/* There is no console to attach or free: the process already writes to the terminal it has. */
int AttachConsole(int process_id) { (void)process_id; return 1; }
int FreeConsole(void) { return 1; }

/* A handle while the standard stream is open; NULL when it is closed. STD_OUTPUT_HANDLE is -11,
   STD_ERROR_HANDLE -12, STD_INPUT_HANDLE -10. */
intptr_t GetStdHandle(int std_handle)
{
    int fd = std_handle == -10 ? 0 : std_handle == -12 ? 2 : 1;
    return fcntl(fd, F_GETFD) == -1 ? 0 : fd + 1;
}

/* The pipe handle is the server's connected Unix socket: its peer's credentials name the client. */
int GetNamedPipeClientProcessId(intptr_t pipe, int32_t *client_process_id)
{
    struct ucred credentials;
    socklen_t length = sizeof credentials;
    if (getsockopt((int)pipe, SOL_SOCKET, SO_PEERCRED, &credentials, &length) != 0)
        return 0;
    *client_process_id = (int32_t)credentials.pid;
    return 1;
}

/* Windows scales nothing here; the process is already drawn at the display's resolution. */
int SetProcessDPIAware(void) { return 1; }
