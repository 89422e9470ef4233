/*
 * Reads browser versions and the default browser from fixed registry values. Internet Explorer and
 * Firefox are read machine-wide; Chrome, Opera and the default browser are read per user. Every
 * getter goes through Read, which turns the raw value into text with Convert.ToString.
 */
using System;
using CtxUtility;
using Microsoft.Win32;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// Installed browser versions and the default browser, from the registry; null when absent.
    /// </summary>
    internal static class BrowserInfo
    {
        /// <summary>
        /// This is the one place where a registry value becomes text, so changing the conversion
        /// changes every getter.
        /// </summary>
        private static string Read(RegistryKey hive, string keyPath, string valueName)
        {
            return Convert.ToString(CtxRegistry.GetValue(hive, keyPath, valueName));
        }

        internal static string GetIEVersion()
        {
            // svcVersion is tried first, and Version only when that gives null or empty text; with
            // svcVersion absent and Version present, the Version text is returned.
            string version = Read(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion");
            return string.IsNullOrEmpty(version) ? Read(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "Version") : version;
        }

        internal static string GetFirefoxVersion()
        {
            return Read(Registry.LocalMachine, @"SOFTWARE\Mozilla\Mozilla Firefox", "CurrentVersion");
        }

        internal static string GetChromeVersion()
        {
            return Read(Registry.CurrentUser, @"SOFTWARE\Google\Chrome\BLBeacon", "version");
        }

        internal static string GetOperaVersion()
        {
            return Read(Registry.CurrentUser, @"SOFTWARE\Opera Software", "Last Stable Version");
        }

        internal static string GetDefaultBrowser()
        {
            // Returns the ProgId chosen for http links, an identifier of the handler rather than a
            // version.
            return Read(Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", "ProgId");
        }
    }
}
