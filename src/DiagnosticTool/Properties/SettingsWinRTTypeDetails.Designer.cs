using System.Runtime.CompilerServices;
using static System.Runtime.InteropServices.ComWrappers;
using ABI.System.ComponentModel;
using WinRT;

namespace DiagnosticTool.Properties
{
    internal sealed class SettingsWinRTTypeDetails : global::WinRT.IWinRTExposedTypeDetails
    {
        public ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new ComInterfaceEntry[]
            {
                new ComInterfaceEntry
                {
                    IID = INotifyPropertyChangedMethods.IID,
                    Vtable = INotifyPropertyChangedMethods.AbiToProjectionVftablePtr
                },
            };
        }
    }
}
