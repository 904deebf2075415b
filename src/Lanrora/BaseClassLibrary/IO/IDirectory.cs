/*
 * Creates directories behind an interface so that callers can substitute it.
 */
namespace Lanrora.BaseClassLibrary.IO
{
    public interface IDirectory
    {
        void CreateDirectory(string path);
    }
}
