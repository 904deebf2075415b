/*
 * Runs the network helpers against the real host. The inputs are DNS lookups of the machine's own
 * name, pings, and store URLs that are either loopback or under the reserved .invalid domain,
 * which never resolves. A small subclass exposes the protected collection of availability handlers
 * so that registrations can be counted. The results therefore depend on the test machine's network
 * setup.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lanrora.BaseClassLibrary.Net;
using Lanrora.BaseClassLibrary.Network;
using Xunit;

namespace Lanrora.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void ClientIPAddressFallsBackToAnIPv4AddressOfTheHostName()
        {
            // For a loopback URI, the expected result is the first IPv4 address DNS returns for
            // the host name. The test fails on a machine whose name has no IPv4 address.
            string address = HostIPAddr.GetClientIPAddress(new Uri("https://127.0.0.1/"));

            IPAddress expected = Dns.GetHostAddresses(Dns.GetHostName()).First(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            Assert.Equal(expected.ToString(), address);
        }

        [Theory]
        [InlineData("127.0.0.1", true)]
        [InlineData("host.invalid", false)]
        public void PingerReportsReachability(string host, bool reachable)
        {
            // A loopback address answers. A name that cannot be resolved reports false rather than
            // throwing.
            Assert.Equal(reachable, new Pinger().IsReachable(host));
        }

        private sealed class ObservedNetworkHandler : NetworkHandler
        {
            /// <summary>
            /// Count reads the base class's protected collection of registered handlers.
            /// </summary>
            public int Count => CustomHandlers.Count;
        }

        [Fact]
        public void DeregisterDropsEveryRegisteredAvailabilityHandler()
        {
            var handler = new ObservedNetworkHandler();
            handler.RegisterNetworkAvailabilityChangedHandler((sender, e) => { });
            handler.RegisterNetworkAvailabilityChangedHandler((sender, e) => { });
            Assert.Equal(2, handler.Count);

            handler.DeregisterNetworkAvailabilityChangedHandlers();
            // A second deregistration on an already empty collection must not throw.
            handler.DeregisterNetworkAvailabilityChangedHandlers();

            Assert.Equal(0, handler.Count);
        }

        [Theory]
        [InlineData("https://127.0.0.1/", NetworkLocation.NetworkLocationLAN, StoreReachabilityMode.LAN)]
        [InlineData("https://store.invalid/", NetworkLocation.NetworkLocationInternet, StoreReachabilityMode.Cloud)]
        public void NetworkLocationIsLanForALoopbackStoreAndCloudOtherwise(string store, NetworkLocation location, StoreReachabilityMode mode)
        {
            // A loopback store is treated as LAN, and an unresolvable one as Internet. The
            // reachability mode follows the same split.
            Assert.Equal(location, NetworkLocationHandler.GetNetworkLocation(store));
            Assert.Equal(mode, NetworkLocationHandler.GetStoreReachabilityMode(store));
        }
    }
}
