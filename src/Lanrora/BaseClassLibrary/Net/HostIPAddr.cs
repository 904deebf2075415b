/*
 * Finds a local IP address for this machine, preferring the address on the network adapter Windows
 * would use to reach a given store host. GetBestAdapter resolves the store host through DNS and
 * asks the Win32 best-interface calls for an interface index. GetClientIPAddress(Uri) then walks
 * the WMI Win32_NetworkAdapterConfiguration instances to find the IP-enabled adapter with that
 * index and picks one of its addresses. When that path fails or yields nothing, the parameterless
 * GetClientIPAddress falls back to the first IPv4 address of the local host name.
 */
using Lanrora.Logger;
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;

namespace Lanrora.BaseClassLibrary.Net
{
    public class HostIPAddr
    {
        public static string GetClientIPAddress(Uri storeUrl)
        {
            string ipAddress = string.Empty;

            // The following code block is is to fetch the IP address
            // where the network interface adapter index is retrieved using
            // iphlpapi library as it uses hD/metrics to determine
            // the correct network interface card
            // https://docs.microsoft.com/en-us/windows/win32/api/iphlpapi/nf-iphlpapi-getbestinterfaceex
            try
            {
                using var searcher = new ManagementClass("Win32_NetworkAdapterConfiguration");
                using var instances = searcher.GetInstances();
                // uint.MaxValue means no index. It stays at that value when GetBestAdapter throws,
                // which skips the adapter scan and leads to the DNS fallback below.
                uint interfaceIndex = uint.MaxValue;

                // A DNS or interface lookup failure is caught and logged here on its own, so the
                // method still goes on to the fallback.
                try
                {
                    interfaceIndex = GetBestAdapter(storeUrl);
                }
                catch (Exception exception)
                {
                    Tracer.BaseClassLibrary.Error(exception, "Failed in GetBestAdapter to get interface");
                }

                if (interfaceIndex < uint.MaxValue)
                {
                    foreach (var instance in instances)
                    {
                        var ipenabled = (bool)instance["IPEnabled"];

                        if (ipenabled)
                        {
                            if (interfaceIndex == (uint)instance["InterfaceIndex"])
                            {
                                // The WMI IPAddress property is read as a string array holding
                                // every IPv4 and IPv6 address bound to the adapter.
                                var allIpsOnInterface = (string[])instance["IPAddress"];
                                foreach (string ip_Address in allIpsOnInterface)
                                {
                                    if (IPAddress.TryParse(ip_Address, out IPAddress iPAddress))
                                    {
                                        // Assign address from loop, prefer IPv4 over IPv6
                                        if (iPAddress.AddressFamily == AddressFamily.InterNetwork &&
                                            !string.IsNullOrWhiteSpace(ip_Address))
                                        {
                                            ipAddress = ip_Address;
                                            // This break ends only the scan of this adapter's
                                            // addresses, so an IPv4 match stops the scan at once.
                                            break;
                                        }

                                        if (iPAddress.AddressFamily == AddressFamily.InterNetworkV6 &&
                                            !string.IsNullOrWhiteSpace(ip_Address))
                                        {
                                            ipAddress = ip_Address;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                Tracer.BaseClassLibrary.Error(exception, "Failed to get client IP Address if storeurl is passed");
            }

            // An empty result covers both a missing interface index and an adapter with no
            // parsable address.
            if (string.IsNullOrEmpty(ipAddress))
            {
                ipAddress = GetClientIPAddress();
            }

            Tracer.BaseClassLibrary.Trace("Client IP Address = " + ipAddress);

            // The fallback returns null when it finds nothing, so this coalesce keeps the result
            // non-null.
            return ipAddress ?? string.Empty;
        }

        // The following code block is
        // where the network interface adapter is not retrieved correctly
        // can happen if the adapter IP address is missing from the list by ManagementClass returned by Windows
        // for example - when WSL(2) is installed so keep it as a fallback
        public static string GetClientIPAddress()
        {
            // Stays null if the lookup throws or the host has no IPv4 address; IPv6 entries are
            // never chosen here.
            string ipAddress = null;

            try
            {
                IPHostEntry host;
                host = Dns.GetHostEntry(Dns.GetHostName());
                if (host != null)
                {
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipAddress = ip.ToString();
                            break;
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                Tracer.BaseClassLibrary.Error(exception, "Failed to get client IP Address");
            }
            return ipAddress;
        }

        /// <summary>
        /// Resolves the store host and asks for the interface that routes to its first IPv4
        /// address, or to its first IPv6 address when there is no IPv4 one. Throws when neither
        /// family is present or when the native call returns a nonzero code, so callers get either
        /// an index or an exception.
        /// </summary>
        public static uint GetBestAdapter(Uri storeUrl)
        {
            int retValue = int.MaxValue;
            uint interfaceIndex = uint.MaxValue;
            IPHostEntry DNSResult = Dns.GetHostEntry(storeUrl.Host);

            if (DNSResult == null)
            {
                throw new Exception($"Could not find the HostEntry.");
            }

            IPAddress iPAddress = DNSResult.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);

            if (iPAddress != null)
            {
                // The four address bytes are already in network order. Reading them into a uint in
                // host order keeps that same byte layout in the integer's memory.
                retValue = Win32ApiCalls.GetBestInterface(BitConverter.ToUInt32(iPAddress.GetAddressBytes(), 0), out interfaceIndex);
            }
            else
            {
                IPAddress IPv6Address = DNSResult.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetworkV6);
                if (IPv6Address != null)
                {
                    // Port 0 is used because only the address matters. Serialize yields the socket
                    // address structure, which is copied byte by byte into the array that
                    // GetBestInterfaceEx takes.
                    var endpoint = new IPEndPoint(IPv6Address, 0);

                    var socketAddr = endpoint.Serialize();
                    var piAddr = new byte[socketAddr.Size];
                    for (int i = 0; i < piAddr.Length; ++i)
                    {
                        piAddr[i] = socketAddr[i];
                    }

                    retValue = Win32ApiCalls.GetBestInterfaceEx(piAddr, out interfaceIndex);
                }
                else
                {
                    throw new Exception($"There is not a IPv4 or IPv6 address for store url.");
                }
            }

            if (retValue != 0)
            {
                throw new Exception("Could not get the best interface for store url");
            }

            return interfaceIndex;
        }
    }
}
