/*
 * Reports, as a bool, whether hostName is reachable.
 */
namespace Lanrora.BaseClassLibrary.Net
{
    public interface IPinger
    {
        bool IsReachable(string hostName);
    }
}
