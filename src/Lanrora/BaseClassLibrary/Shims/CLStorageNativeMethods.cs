using System;
using System.Runtime.InteropServices;
using Lanrora.BaseClassLibrary.Shims;

namespace Lanrora.BaseClassLibrary.Shims;

/// <summary>
/// All entry points bind to Shims.dll with the Cdecl convention, so the native exports must be
/// cdecl. Most strings go over as narrow LPStr, but the root folder and the saved file body go as
/// wide LPWStr. Each parameter's marshalling must match the native signature.
/// </summary>
public static class CLStorageNativeMethods
{
    /// <summary>
    /// PInvoke call to Shims.CLStorageLibInit
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CLStorageLibInit([MarshalAs(UnmanagedType.LPWStr)] String rootFolder);

    /// <summary>
    /// PInvoke call to Shims.CLSaveFile
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool CLSaveFile([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, [MarshalAs(UnmanagedType.LPStr)] String fileName, [MarshalAs(UnmanagedType.LPWStr)] String fileData);

    /// <summary>
    /// PInvoke call to Shims.CLGetFile
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int CLGetFile([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, [MarshalAs(UnmanagedType.LPStr)] String fileName, out IntPtr fileContent);

    /// <summary>
    /// PInvoke call to Shims.CLGetAllFiles
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int CLGetAllFiles([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, out IntPtr fileList);

    /// <summary>
    /// PInvoke call to Shims.CLDeleteFile
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool CLDeleteFile([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, [MarshalAs(UnmanagedType.LPStr)] String fileName);

    /// <summary>
    /// PInvoke call to Shims.CLDeleteFolder
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool CLDeleteFolder([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath);

    /// <summary>
    /// PInvoke call to Shims.CLGetMetadata
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int CLGetMetadata([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, [MarshalAs(UnmanagedType.LPStr)] String keyName, [MarshalAs(UnmanagedType.LPStr)] String fileName, out IntPtr metaDataStr);

    /// <summary>
    /// PInvoke call to Shims.CLDeleteMetadata
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CLDeleteMetadata([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, [MarshalAs(UnmanagedType.LPStr)] String keyName, [MarshalAs(UnmanagedType.LPStr)] String fileName);

    /// <summary>
    /// PInvoke call to Shims.CLSaveMetadata
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CLSaveMetadata([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, [MarshalAs(UnmanagedType.LPStr)] String keyName, [MarshalAs(UnmanagedType.LPStr)] String metaData, [MarshalAs(UnmanagedType.LPStr)] String fileName);

    /// <summary>
    /// PInvoke call to Shims.CLGetCLFolderPath
    /// </summary>
    [DllImport("Shims.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int CLGetCLFolderPath([MarshalAs(UnmanagedType.LPStr)] String userId, [MarshalAs(UnmanagedType.LPStr)] String storeGuid, [MarshalAs(UnmanagedType.LPStr)] String relativePath, out IntPtr clFolderPath);
}
