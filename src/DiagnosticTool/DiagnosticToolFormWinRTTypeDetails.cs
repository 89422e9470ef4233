/*
 * Tells the WinRT interop layer which COM interfaces to expose for the form: one entry pairing the
 * IDisposable interface ID with its native-to-managed vtable.
 */
using System.Runtime.CompilerServices;
using static System.Runtime.InteropServices.ComWrappers;
using ABI.System;
using WinRT;

namespace DiagnosticTool
{
    internal sealed class DiagnosticToolFormWinRTTypeDetails : global::WinRT.IWinRTExposedTypeDetails
    {
        public ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new ComInterfaceEntry[]
            {
                new ComInterfaceEntry
                {
                    // The IID and vtable must belong to the same interface.
                    IID = IDisposableMethods.IID,
                    Vtable = IDisposableMethods.AbiToProjectionVftablePtr
                },
            };
        }
    }
}
