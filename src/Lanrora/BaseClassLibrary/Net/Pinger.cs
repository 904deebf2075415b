/*
 * Checks whether a host answers a single ICMP echo, using one Ping instance created per Pinger.
 */
using Lanrora.Logger;
using System;
using System.Net.NetworkInformation;

namespace Lanrora.BaseClassLibrary.Net
{
    public class Pinger : IPinger
    {
        private readonly Ping pingSender;

        public Pinger()
        {
            pingSender = new Ping();
        }

        public bool IsReachable(string hostName)
        {
            bool pingResponse = false;
            try
            {
                // Any other status, or an exception such as an unresolvable name, gives false;
                // exceptions are logged first.
                pingResponse = pingSender.Send(hostName).Status == IPStatus.Success;
            }
            catch (Exception exception)
            {
                Tracer.BaseClassLibrary.Error("Exception while pinging host: {0}, {1}", hostName, exception.Message);
            }
            return pingResponse;
        }
    }
}
