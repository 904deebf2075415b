/*
 * Public counterpart of the internal COM interface's single UpdateToken call.
 */
namespace Lanrora.BaseClassLibrary.Interop
{
    public interface IAnalyticsSrv
    {
        void UpdateToken(string SRID, string eventHubEndpoint, string eventHubToken);
    }
}
