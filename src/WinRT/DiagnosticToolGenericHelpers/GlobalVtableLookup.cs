/*
 * Registers two type lookups with the WinRT interop layer when the module loads, one for COM
 * interface entries and one for a runtime class name, both matching a single type by full name and
 * returning null otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using static System.Runtime.InteropServices.ComWrappers;
using ABI.System;

namespace WinRT.DiagnosticToolGenericHelpers
{
    internal static class GlobalVtableLookup
    {
        [ModuleInitializer]
        internal static void InitializeGlobalVtableLookup()
        {
            WinRT.ComWrappersSupport.RegisterTypeComInterfaceEntriesLookup(LookupVtableEntries);
            WinRT.ComWrappersSupport.RegisterTypeRuntimeClassNameLookup(LookupRuntimeClassName);
        }

        private static ComInterfaceEntry[] LookupVtableEntries(Type type)
        {
            // Compares the string from Type.ToString(), so no compile-time reference to the type
            // is needed.
            if (type.ToString() == "CtxUtility.Zip.ZipLib")
            {
                return new ComInterfaceEntry[]
                {
                    new ComInterfaceEntry
                    {
                        IID = IDisposableMethods.IID,
                        Vtable = IDisposableMethods.AbiToProjectionVftablePtr
                    },
                };
            }
            return null;
        }

        private static string LookupRuntimeClassName(Type type)
        {
            if (type.ToString() == "CtxUtility.Zip.ZipLib")
            {
                // Windows.Foundation.IClosable is the WinRT interface that IDisposable projects
                // to, matching the entry above.
                return "Windows.Foundation.IClosable";
            }
            return null;
        }
    }
}
