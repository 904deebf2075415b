using System;
using System.Runtime.InteropServices;
using Lanrora.BaseClassLibrary.Shims;

namespace Lanrora.BaseClassLibrary.Shims;

/// <summary>
/// Key pair calls go into the same Shims.dll with cdecl.
/// </summary>
public static class CryptoLib
{
    /// <summary>
    /// PInvoke call to Shims.CryptoGetPublicKey
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool CryptoGetPublicKey(ref IntPtr keyInJwk, ref Int32 count);

    /// <summary>
    /// PInvoke call to Shims.CryptoDeleteCKeyPair
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool CryptoDeleteCKeyPair();

}
