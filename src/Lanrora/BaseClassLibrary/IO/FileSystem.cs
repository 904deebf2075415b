/*
 * Saves a streamed response into an img subfolder of a given directory, under a name hashed from
 * the file id, and returns either a file URI or the saved file inlined as a base64 data URI. File
 * and directory access go through IFile and IDirectory.
 */
using System;
using System.IO;
using Lanrora.Logger;
using Convert = System.Convert;

namespace Lanrora.BaseClassLibrary.IO
{
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// The field initializers are overwritten by the constructor, which stores its arguments
        /// even when they are null.
        /// </summary>
        private readonly IFile _file = new LiveFile();
        private readonly IDirectory _directory = new LiveDirectory();

        public FileSystem(IFile file, IDirectory directory)
        {
            _file = file;
            _directory = directory;
        }

        private string GetFileContent(string filePath)
        {
            var file = _file.ReadAllBytes(filePath);
            string fileContent = Convert.ToBase64String(file);
            // The prefix says PNG regardless of the type the file was saved with.
            return $"data:image/png;base64,{fileContent}";
        }

        public string GetStashedFilePath(string fileId, string type, string directory)
        {
            // The type is appended as given, so it carries its own dot; for example type ".png"
            // gives the hash of fileId followed by ".png".
            fileId = HashUtils.BigHash(fileId) + type;
            return Path.Combine(Path.Combine(directory, "img"), fileId);
        }

        public string SaveAjaxResponseAsFile(string fileId, string fileType, Stream content, string directory, bool isPWASupported)
        {
            string stashedFilePath = GetStashedFilePath(fileId, fileType, directory);

            try
            {
                _directory.CreateDirectory(Path.GetDirectoryName(stashedFilePath));
                byte[] buffer = new byte[64 * 1024];
                // The caller's stream is disposed here whether or not the copy succeeds.
                using (content)
                {
                    // FileMode.Create overwrites an earlier file with the same hashed name, and
                    // FileShare.Read lets others read it during the write.
                    using (var fileStream = _file.FileStream(stashedFilePath, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        while (true)
                        {
                            int count = content.Read(buffer, 0, buffer.Length);
                            if (count == 0)
                            {
                                break;
                            }
                            fileStream.Write(buffer, 0, count);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so callers still get the original exception.
                Tracer.Web.Trace($@"Exception while saving Ajax response as file {ex}. rethrow");
                throw;
            }
            if (isPWASupported)
            {
                return GetFileContent(stashedFilePath);
            }
            // Uri needs an absolute path here, so a relative directory makes this throw.
            return new Uri(stashedFilePath).ToString();
        }
    }
}
