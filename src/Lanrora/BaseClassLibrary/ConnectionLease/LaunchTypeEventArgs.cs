/*
 * Tells LaunchHandler.RaiseEvent which of four launch outcomes to dispatch, with a free-form
 * errorCode string that travels with the args.
 */
using System;

namespace Lanrora.BaseClassLibrary.ConnectionLease
{
    public class LaunchTypeEventArgs : EventArgs
    {
        public enum LaunchTypeEvent
        {
            ResumeIcaLaunch,
            TelemetryLaunchSucceeded,
            TelemetryLaunchFailed,
            CLExpired,
        }
        public LaunchTypeEvent launchType { get; set; }

        public String errorCode;
    }
}
