namespace Shared
{
    public static class RegistryConstants
    {
        public const string InstallFolder = "InstallFolder";
        /// <summary>
        /// This path is relative to a hive chosen by the caller.
        /// </summary>
        public const string ClientInstallPath = @"Software\Obrotro\Install\ICA Client";
        /// <summary>
        /// The services keys are read under HKEY_LOCAL_MACHINE.
        /// </summary>
        public const string AppProtectionPath = @"SYSTEM\CurrentControlSet\Services\appprotectionsvc";
        public const string USBFilterDriverName = @"ctxapusbfilter";
        public const string AppProtectionRegistryPath = @"Software\Obrotro\AppProtection";
        public const string AppProtectionDriverRegistryPath = @"SYSTEM\CurrentControlSet\Services\ctxapdriver";
        public const string AppProtectionInjectionDriverRegistryPath = @"SYSTEM\CurrentControlSet\Services\ctxapinject";
        public const string AppProtectionUsbfilterRegistryPath = @"SYSTEM\CurrentControlSet\Services\ctxapusbfilter";
    }
}
