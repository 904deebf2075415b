/*
 * Path helpers: tests a string for characters invalid in paths or file names, canonicalizes paths
 * through the native PathCanonicalize into a buffer of 260 characters, builds a relative path from
 * one canonical path to another, and adds an Everyone full-control rule to a directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using static System.IO.Path;

namespace Lanrora.BaseClassLibrary.IO
{
    public static class PathEx
    {
        /// <summary>
        /// The Windows MAX_PATH length, used to size the canonicalize buffer.
        /// </summary>
        public const int MaxPath = 260;

        public static bool ContainsInvalidPathChars(string path)
        {
            char[] invalidCharacters = GetInvalidPathChars();
            // An empty string gives false, while null throws from Any.
            return path.Any(c => invalidCharacters.Contains(c));
        }

        public static bool ContainsInvalidFileNameChars(string fileName)
        {
            char[] invalidCharacters = GetInvalidFileNameChars();
            return fileName.Any(c => invalidCharacters.Contains(c));
        }

        /// <summary>
        /// Returns toPath relative to fromDirectory, whole folder names compared; for example from
        /// C:\a and C:\a\b\c.txt it gives b\c.txt, and from C:\a\b and C:\a\c.txt ..\c.txt.
        /// </summary>
        public static string RelativeTo(string fromDirectory, string toPath)
        {
            if (fromDirectory == null)
                throw new ArgumentNullException("fromDirectory");
            if (toPath == null)
                throw new ArgumentNullException("toPath");

            // Normalize
            string wantedPath = Canonicalize(fromDirectory);
            // Both paths are canonicalized first so that "." and ".." segments do not distort the
            // prefix comparison.
            string actualPath = Canonicalize(toPath);

            // Does wanted path contain actual path, or vice versa?
            string commonPath = StringEx.LongestCommonInvariantPrefix(actualPath, wantedPath, true);
            // An empty common prefix means the paths share nothing, so an exception is thrown
            // instead of a path.
            if (commonPath != "")
                return GetRelativePath(wantedPath, actualPath);
            else
                throw new ArgumentException("There is no relative path between " + fromDirectory + " and " + toPath);
        }

        public static string Canonicalize(string path)
        {
            var buffer = new System.Text.StringBuilder(MaxPath);
            if (NativeMethods.PathCanonicalize(buffer, path))
            {
                return buffer.ToString();
            }
            else
            {
                // A false return from the native call becomes an IOException.
                throw new IOException("PathCanicalize failed");
            }
        }

        public static bool GrantAccess(string fullPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            // Adds to the existing rules rather than replacing them; the inheritance flags reach
            // files and subfolders, and NoPropagateInherit limits it to direct children.
            dSecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                PropagationFlags.NoPropagateInherit, AccessControlType.Allow));

            dInfo.SetAccessControl(dSecurity);
            // Returns true on success; failures surface as exceptions, never as false.
            return true;
        }
    }
}
