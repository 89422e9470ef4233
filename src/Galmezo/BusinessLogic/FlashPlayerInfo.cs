using System;
using CtxUtility;
using Microsoft.Win32;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// Installed Flash Player versions (ActiveX and NPAPI, 64- and 32-bit) from the registry; null
    /// when absent.
    /// </summary>
    internal static class FlashPlayerInfo
    {
        private static string Read(string keyPath)
        {
            return Convert.ToString(CtxRegistry.GetValue(Registry.LocalMachine, keyPath, "Version"));
        }

        internal static string GetActiveXFlash64Version() => Read(@"SOFTWARE\Macromedia\FlashPlayerActiveX");

        internal static string GetActiveXFlash32Version() => Read(@"SOFTWARE\WOW6432Node\Macromedia\FlashPlayerActiveX");

        internal static string GetNPAPIFlash64Version() => Read(@"SOFTWARE\Macromedia\FlashPlayerPlugin");

        internal static string GetNPAPIFlash32Version() => Read(@"SOFTWARE\WOW6432Node\Macromedia\FlashPlayerPlugin");
    }
}
