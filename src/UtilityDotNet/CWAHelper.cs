using System.Runtime.InteropServices;

namespace UtilityDotNet
{
    public class CWAHelper
    {
        /// <summary>
        /// The operating system's name and version and the process architecture, in parentheses,
        /// as the User-Agent carries them.
        /// </summary>
        public string GetDetailedWin32OSVersionForUserAgent()
        {
            return $"({RuntimeInformation.OSDescription.Trim()}; {RuntimeInformation.ProcessArchitecture})";
        }
    }
}
