using System;
using Lanrora.BaseClassLibrary.Shims;

namespace Lanrora.BaseClassLibrary.Shims;

// Interface for CLStorageNativeHelper
public interface ICLStorageNativeHelper
{
    void CLStorageLibInit(string rootFolder);

    bool CLSaveFile(string userId, string storeGuid, string relativePath, string fileName, string fileData);

    /// <summary>
    /// These mirror CLStorageNativeMethods one for one. Out pointers are nint, which is the same
    /// type as IntPtr.
    /// </summary>
    int CLGetFile(string userId, string storeGuid, string relativePath, string fileName, out nint fileContent);

    int CLGetAllFiles(string userId, string storeGuid, string relativePath, out nint fileList);

    bool CLDeleteFile(string userId, string storeGuid, string relativePath, string fileName);

    bool CLDeleteFolder(string userId, string storeGuid, string relativePath);

    int CLGetMetadata(string userId, string storeGuid, string relativePath, string keyName, string fileName, out nint metaDataStr);

    void CLDeleteMetadata(string userId, string storeGuid, string relativePath, string keyName, string fileName);

    void CLSaveMetadata(string userId, string storeGuid, string relativePath, string keyName, string metaData, string fileName);

    int CLGetCLFolderPath(string userId, string storeGuid, string relativePath, out nint clFolderPath);

    /// <summary>
    /// DumpStoreMetadata and ReadMetadata have no native counterpart in CLStorageNativeMethods.
    /// </summary>
    void DumpStoreMetadata(string path, string metadataContent);

    string ReadMetadata(string path);
}
