using System;
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.Interop
{
    /// <summary>
    /// COM library imports.
    /// </summary>
    internal static class Ole32
    {
        /// <summary>
        /// Creates the class's object and returns its iid interface; returns an HRESULT.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true)]
        internal static extern int CoCreateInstance(
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
            IntPtr pUnkOuter,
            uint dwClsContext,
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            [MarshalAs(UnmanagedType.IUnknown)] out object ppv);
    }
}
