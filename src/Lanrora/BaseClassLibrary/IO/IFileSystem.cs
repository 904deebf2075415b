/*
 * Gets a stashed file's path by id, type and directory, and saves response content as a file.
 */
using System.IO;

namespace Lanrora.BaseClassLibrary.IO
{
    public interface IFileSystem
    {
        string GetStashedFilePath(string fileId, string type, string directory);
        string SaveAjaxResponseAsFile(string fileId, string fileType, Stream content, string directory, bool isPWASupported);
    }
}
