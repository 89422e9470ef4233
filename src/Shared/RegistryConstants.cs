/*
 * Registry key paths and value names, written without a hive. Paths under
 * SYSTEM\CurrentControlSet\Services are Windows service and driver keys; USBFilterDriverName is
 * the final segment of AppProtectionUsbfilterRegistryPath.
 */
namespace Shared
{
    public static class RegistryConstants
    {
        /// <summary>
        /// A value name, not a key path.
        /// </summary>
        public const string InstallFolder = @"InstallFolder";

        public const string ClientInstallPath = @"Software\Obrotro\Install\ICA Client";

        public const string AppProtectionPath = @"SYSTEM\CurrentControlSet\Services\appprotectionsvc";

        public const string USBFilterDriverName = @"ctxapusbfilter";

        public const string AppProtectionRegistryPath = @"Software\Obrotro\AppProtection";

        public const string AppProtectionDriverRegistryPath = @"SYSTEM\CurrentControlSet\Services\ctxapdriver";

        public const string AppProtectionInjectionDriverRegistryPath = @"SYSTEM\CurrentControlSet\Services\ctxapinject";

        public const string AppProtectionUsbfilterRegistryPath = @"SYSTEM\CurrentControlSet\Services\ctxapusbfilter";
    }
}
