using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.Net
{
    /// <summary>
    /// IP Helper imports; each returns a Win32 error code, 0 (NO_ERROR) on success.
    /// </summary>
    internal static class Win32ApiCalls
    {
        /// <summary>
        /// Index of the interface that routes to an IPv4 address given in network byte order.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        internal static extern int GetBestInterface(uint dwDestAddr, out uint pdwBestIfIndex);

        /// <summary>
        /// Index of the interface that routes to the address held in a raw sockaddr.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        internal static extern int GetBestInterfaceEx(byte[] pDestAddr, out uint pdwBestIfIndex);
    }
}
