/*
 * Holds registry subkeys for the installed client under the 64-bit (Wow6432Node) and 32-bit views,
 * its install-folder value name, wrapper library file names and a property name.
 */
using System;

namespace Lanrora.BaseClassLibrary.AuthConfigWrapper
{
    public class AuthConfigConst
    {
        public const String CWARegistryLocationX64 = @"Software\Wow6432Node\Obrotro\Install\ICA Client";
        public const String CWARegistryLocationX86 = @"Software\Obrotro\Install\ICA Client";
        public const String CWALaunchLocation = @"InstallFolder";

        public const String SSonWrapperLibName = @"\SSonLibWrapper.dll";
        public const String SSonWrapperLibNameInAuthManager = @"AuthManager\SSonLibWrapper.dll";
        public static String IsIWAEnabledProperty = "IsIWAEnabled";
    }
}
