using System.IO;

namespace Lanrora.BaseClassLibrary.IO
{
    /// <summary>
    /// Passes straight through to System.IO.Directory.
    /// </summary>
    public class LiveDirectory : IDirectory
    {
        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
