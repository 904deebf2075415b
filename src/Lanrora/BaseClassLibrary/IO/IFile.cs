/*
 * Mirrors members of System.IO.File with the same names and arguments, so code written against
 * File carries over unchanged.
 */
using System.IO;

namespace Lanrora.BaseClassLibrary.IO
{
    /// <summary>
    /// File access that callers can substitute; LiveFile passes it to System.IO.File.
    /// </summary>
    public interface IFile
    {
        void Delete(string path);
        bool Exists(string path);
        void Move(string from, string to);
        Stream OpenRead(string path);
        Stream Create(string path);
        void Copy(string sourceFileName, string destFileName);
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        string ReadAllText(string path);
        void WriteAllText(string path, string contents);
        byte[] ReadAllBytes(string filePath);
        /// <summary>
        /// This returns a concrete FileStream rather than Stream, so a substitute must still
        /// produce a real file stream.
        /// </summary>
        FileStream FileStream(string path, FileMode mode, FileAccess access, FileShare share);
    }
}
