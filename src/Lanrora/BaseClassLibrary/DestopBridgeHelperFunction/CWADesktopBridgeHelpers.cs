/*
 * Decides once per process whether the app has a package identity by asking the native
 * GetCurrentPackageFullName, and caches that in a static nullable; versions up to 6.1 are treated
 * as never packaged without calling it.
 */
using System;
using System.Text;
using Lanrora.BaseClassLibrary.Win32;

namespace Lanrora.BaseClassLibrary.DestopBridgeHelperFunction
{
    public class CWADesktopBridgeHelpers
    {
        const long APPMODEL_ERROR_NO_PACKAGE = 15700L;

        static bool? isRunningAsUwp;
       
        public static bool IsRunningAsUwp()
        {
            // Null until the first call, after which the cached answer is returned without further
            // native calls.
            if (!isRunningAsUwp.HasValue)
            {
                if (IsWindows7OrLower)
                {
                    isRunningAsUwp = false;
                }
                else
                {
                    int length = 0;
                    StringBuilder sb = new StringBuilder(0);
                    // The first call, with a zero-length buffer, only reports the needed size in
                    // length; the second call, with a buffer of that size, gives the result that
                    // is tested.
                    int result = NativeMethods.GetCurrentPackageFullName(ref length, sb);

                    sb = new StringBuilder(length);
                    result = NativeMethods.GetCurrentPackageFullName(ref length, sb);

                    isRunningAsUwp = result != APPMODEL_ERROR_NO_PACKAGE;
                }
            }

            return isRunningAsUwp.Value;
        }

        public static bool IsWindows7OrLower
        {
            get
            {
                int versionMajor = Environment.OSVersion.Version.Major;
                int versionMinor = Environment.OSVersion.Version.Minor;
                // For example major 6 and minor 1 give 6.1, which passes, while 6.2 and 10.0 do
                // not.
                double version = versionMajor + (double)versionMinor / 10;
                return version <= 6.1;
            }
        }
    }
}
