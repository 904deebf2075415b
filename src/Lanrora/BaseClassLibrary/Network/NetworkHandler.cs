/*
 * Subscribes on construction to system-wide network availability changes to log every adapter's
 * status, and lets callers add EventHandler callbacks whose wrappers are kept so all subscriptions
 * can be removed together.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.Network
{
    public class NetworkHandler
    {
        /// <summary>
        /// Keeps the exact wrapper delegates added to the event, since removing a handler needs the
        /// same instances.
        /// </summary>
        protected List<NetworkAvailabilityChangedEventHandler> CustomHandlers;

        public NetworkHandler()
        {
            CustomHandlers = new List<NetworkAvailabilityChangedEventHandler>();
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        }

        public void RegisterNetworkAvailabilityChangedHandler(EventHandler networkAvailabilityChangedHandler)
        {
            // A fresh wrapper each call means registering the same handler twice makes it run
            // twice.
            NetworkAvailabilityChangedEventHandler handler = networkAvailabilityChangedHandler.Invoke;
            CustomHandlers.Add(handler);
            NetworkChange.NetworkAvailabilityChanged += handler;
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            Tracer.Controller.Trace("Network availability changed. Network adapters status:");

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                Tracer.Controller.Trace("   {0} is {1}", nic.Name, nic.OperationalStatus);
            }
        }

        /// <summary>
        /// The static event keeps this instance referenced, and its handlers called, until this
        /// runs.
        /// </summary>
        public void DeregisterNetworkAvailabilityChangedHandlers()
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;

            foreach (NetworkAvailabilityChangedEventHandler customHandler in CustomHandlers)
            {
                NetworkChange.NetworkAvailabilityChanged -= customHandler;
            }
            CustomHandlers.Clear();
        }
    }
}
