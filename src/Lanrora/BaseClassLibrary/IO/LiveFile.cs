/*
 * Implements IFile by forwarding each call to System.IO.File or a new FileStream; Exists,
 * ReadAllText and WriteAllText are virtual and can be overridden.
 */
using System.IO;

namespace Lanrora.BaseClassLibrary.IO
{
    public class LiveFile : IFile
    {
        public void Delete(string path)
        {
            File.Delete(path);
        }

        public virtual bool Exists(string path)
        {
            return File.Exists(path);
        }

        public void Move(string from, string to)
        {
            // File.Move throws if the destination already exists.
            File.Move(from, to);
        }

        public Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        public Stream Create(string path)
        {
            // File.Create truncates an existing file and returns an open stream the caller must
            // dispose.
            return File.Create(path);
        }

        public void Copy(string sourceFileName, string destFileName)
        {
            // Without overwrite, copying onto an existing file throws an IOException.
            File.Copy(sourceFileName, destFileName);
        }

        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public virtual string ReadAllText(string path)
        {
            // Unlike File.ReadAllText, leading and trailing whitespace, such as a final newline,
            // is removed.
            return File.ReadAllText(path).Trim();
        }

        public virtual void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public FileStream FileStream(string path, FileMode mode, FileAccess access, FileShare share)
        {
            // The caller owns and must dispose the returned stream.
            return new FileStream(path, mode, access, share);
        }
    }
}
