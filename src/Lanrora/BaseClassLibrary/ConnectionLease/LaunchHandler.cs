/*
 * Relays four kinds of launch notices to the subscribers of one LaunchHandler instance. RaiseEvent
 * chooses which event fires. A static, thread-safe map keyed by resource id lets one party
 * register a handler and another retrieve it later. Retrieval through GetLaunchHandler also takes
 * the handler out of the map, so each registration is handed out once.
 */
using Lanrora.Logger;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Lanrora.BaseClassLibrary.ConnectionLease
{
    public class LaunchHandler
    {
        public event EventHandler OnRaiseResumeIcaLaunch;
        public event EventHandler OnSuccessfulTelemetryLaunch;
        public event EventHandler OnFailedTelemetryLaunch;
        public event EventHandler OnRaiseCLExpired;
        /// <summary>
        /// Shared by all instances; ConcurrentDictionary lets Add, Remove and lookups run from
        /// different threads without a lock.
        /// </summary>
        private static ConcurrentDictionary<string, LaunchHandler> launchHandler = new ConcurrentDictionary<string, LaunchHandler>();

        public void RaiseEvent(LaunchTypeEventArgs args)
        {
            try
            {
                if (args.launchType == LaunchTypeEventArgs.LaunchTypeEvent.ResumeIcaLaunch)
                {
                    if (OnRaiseResumeIcaLaunch != null)
                    {
                        // The resume event gets EventArgs.Empty; the other three pass args along,
                        // so subscribers can read errorCode.
                        OnRaiseResumeIcaLaunch(this, EventArgs.Empty);
                    }
                }
                else if (args.launchType == LaunchTypeEventArgs.LaunchTypeEvent.TelemetryLaunchSucceeded)
                {
                    if (OnSuccessfulTelemetryLaunch != null)
                    {
                        OnSuccessfulTelemetryLaunch(this, args);
                    }
                }
                else if (args.launchType == LaunchTypeEventArgs.LaunchTypeEvent.TelemetryLaunchFailed)
                {
                    if (OnFailedTelemetryLaunch != null)
                    {
                        OnFailedTelemetryLaunch(this, args);
                    }
                }
                else if (args.launchType == LaunchTypeEventArgs.LaunchTypeEvent.CLExpired)
                {
                    if (OnRaiseCLExpired != null)
                    {
                        OnRaiseCLExpired(this, args);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Launch.Trace("RaiseEvent: Got the exception with {0}", ex.ToString());
            }
        }
        public static void Add(string resourceId, LaunchHandler handler)
        {
            // The indexer replaces any handler already stored for resourceId instead of throwing.
            launchHandler[resourceId] = handler;
        }

        public static void Remove(string resourceId)
        {
            LaunchHandler handler;
            launchHandler.TryRemove(resourceId, out handler);
        }

        public static bool Contains(string resourceId)
        {
            return launchHandler.ContainsKey(resourceId);
        }

        /// <summary>
        /// Returns the handler and removes it; a second call for the same id returns null until Add
        /// runs again.
        /// </summary>
        public static LaunchHandler GetLaunchHandler(string resourceId)
        {
            if (Contains(resourceId))
            {
                Tracer.BaseClassLibrary.Trace("In GetLaunchHandler for resource id - " + resourceId);
                LaunchHandler handler;
                launchHandler.TryRemove(resourceId, out handler);
                return handler;
            }
            return null;
        }
    }
}
