using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.Shims
{
    /// <summary>
    /// The layout is sequential with two wide string pointers, so field order must match the native
    /// struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NameValuePair
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }
}
