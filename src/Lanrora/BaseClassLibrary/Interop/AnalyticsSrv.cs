/*
 * Only when the analytics buffering feature flag is on, creates the analytics COM server by its
 * class GUID and passes it the SRID, event hub endpoint and token; with the flag off it does
 * nothing.
 */
using System;
using Lanrora.Logger;
using DotNetFeatureFlagHelper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper;

namespace Lanrora.BaseClassLibrary.Interop
{
    public class AnalyticsSrv : IAnalyticsSrv
    {
        public void UpdateToken(string SRID, string eventHubEndpoint, string eventHubToken)
        {
            if (DotNetFeatureFlagHelper.GetFeatureFlagHelper().isAnalyticsBufferingEnabled())
            {
                try
                {
                    int hr;

                    object objOut;

                    // Context value 4 asks COM to run the object in a separate server process.
                    hr = Ole32.CoCreateInstance(Constants.AnalyticsSrvClassGuid, IntPtr.Zero,
                                /* CLSCTX_LOCAL_SERVER */ 4, typeof(IGalretiaAnalyticsSrv).GUID, out objOut);
                    // A negative HRESULT means failure, which is logged rather than thrown.
                    if (hr >= 0)
                    {
                        ((IGalretiaAnalyticsSrv)objOut).UpdateToken(SRID, eventHubEndpoint, eventHubToken);
                    }
                    else
                    {
                        Tracer.BaseClassLibrary.Error("Failed to create IGalretiaAnalyticsSrv instance with hresult={0}", hr);
                    }

                }
                catch (Exception e)
                {
                    // Exceptions inside the try, including from the COM call, are logged and
                    // swallowed.
                    Tracer.BaseClassLibrary.Error(e, "IGalretiaAnalyticsSrv::Failed to update token");
                }

            }
        }
    }
}
