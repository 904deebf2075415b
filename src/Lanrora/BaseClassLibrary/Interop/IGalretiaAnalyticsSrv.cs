/*
 * COM interface of the analytics service. It is IUnknown-based, so calls bind by declaration order
 * in the vtable, and each string crosses as a BSTR.
 */
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.Interop
{
    /// <summary>
    /// The analytics COM service's interface.
    /// </summary>
    [ComImport]
    [Guid(Constants.AnalyticsSrvInterface)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IGalretiaAnalyticsSrv
    {
        void UpdateToken(
            [MarshalAs(UnmanagedType.BStr)] string SRID,
            [MarshalAs(UnmanagedType.BStr)] string eventHubEndpoint,
            [MarshalAs(UnmanagedType.BStr)] string eventHubToken);
    }
}
