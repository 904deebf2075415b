using System.Runtime.InteropServices;
using System.Text;

namespace Lanrora.BaseClassLibrary
{
    /// <summary>
    /// Windows imports shared by the BaseClassLibrary namespaces beneath this one.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Resolves . and .. in path into buffer, which must hold at least MAX_PATH (260) characters.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "PathCanonicalizeW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool PathCanonicalize(StringBuilder buffer, string path);

        /// <summary>
        /// Returns ERROR_SUCCESS, ERROR_INSUFFICIENT_BUFFER (length then holds the size needed,
        /// counting the terminating null) or APPMODEL_ERROR_NO_PACKAGE (15700).
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);
    }
}
