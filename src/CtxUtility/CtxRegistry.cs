using System;
using Microsoft.Win32;

namespace CtxUtility
{
    public static class CtxRegistry
    {
        /// <summary>
        /// Reads one value under hive\keyPath; null when the key or value is missing or cannot be
        /// read.
        /// </summary>
        public static object GetValue(RegistryKey hive, string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey key = hive.OpenSubKey(keyPath, false))
                {
                    return key?.GetValue(valueName, null);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
