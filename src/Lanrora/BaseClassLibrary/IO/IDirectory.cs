using System.IO;

namespace Lanrora.BaseClassLibrary.IO
{
    public interface IDirectory
    {
        void CreateDirectory(string path);
    }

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
