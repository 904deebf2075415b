/*
 * Asks the native receiver for the store's network location, polling every two seconds while the
 * answer is still deciding, for at most 20 tries or about 40 seconds. GetStoreReachabilityMode
 * maps a LAN result to LAN and any other result, including one still deciding, to Cloud.
 */
using System;
using System.Threading;
using Lanrora.BaseClassLibrary.Shims;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.Network
{
    public class NetworkLocationHandler
    {
        public static NetworkLocation GetNetworkLocation(string storeUrl)
        {
            int numTries = 20;
            NetworkLocation networkLocation = NetworkLocation.NetworkLocationDeciding;

            // Pre-decrement gives exactly 20 passes, with numTries running from 19 down to 0.
            while ((--numTries) >= 0)
            {
                try
                {
                    uint location = 0;
                    // A false return leaves the value at deciding, so a failed query is retried
                    // like an undecided one.
                    if (AppReceiver.GetNetworkLocationForStore(storeUrl, ref location))
                    {
                        // The uint is cast to the enum without a range check.
                        networkLocation = (NetworkLocation)location;
                    }

                    if (networkLocation == NetworkLocation.NetworkLocationDeciding)
                    {
                        Tracer.Controller.Trace(TraceKind.Debug,
                            "Network location deciding. retry ({0} to go)", numTries);
                        Thread.Sleep(2000);
                        continue;
                    }
                    else
                        Tracer.Controller.Trace(TraceKind.Debug,
                            "GetNetworkLocation: Current Network detected as {0}", networkLocation);

                    break;
                }
                catch (Exception e)
                {
                    Tracer.Controller.Trace(TraceKind.Debug,
                        "GetNetworkLocation: GetNetworkLocationForStore exception");
                    Tracer.Controller.Error(e, "GetNetworkLocation: GetNetworkLocationForStore exception");
                    // An exception stops the retries and returns the current value.
                    break;
                }
            }

            Tracer.BaseClassLibrary.Trace($@"Network Location of the store ({storeUrl}): {networkLocation}.");

            return networkLocation;
        }

        public static StoreReachabilityMode GetStoreReachabilityMode(string configUrl)
        {
            // Unknown is returned only if GetNetworkLocation throws.
            StoreReachabilityMode storeReachabilityMode = StoreReachabilityMode.Unknown;

            try
            {
                // Any value other than LAN, including a location still deciding after every retry,
                // counts as Cloud.
                storeReachabilityMode = (GetNetworkLocation(configUrl) == NetworkLocation.NetworkLocationLAN) ?
                        StoreReachabilityMode.LAN : StoreReachabilityMode.Cloud;
            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Error($@"Error while getting store reachability mode for store ({configUrl}): {ex}.");
            }

            Tracer.BaseClassLibrary.Trace($@"Store reachability mode for store ({configUrl}): {storeReachabilityMode}.");
            return storeReachabilityMode;
        }
    }
}
