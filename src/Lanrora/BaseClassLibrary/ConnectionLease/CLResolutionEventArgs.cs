using System;

namespace Lanrora.BaseClassLibrary.ConnectionLease
{
    /// <summary>
    /// Carries the connection lease state that ProgressUIHandler reports to its listeners.
    /// </summary>
    public class CLResolutionEventArgs : EventArgs
    {
        public enum CLResolutionState
        {
            InProgress, //The user is waiting for connection lease
            Timeout,    //The user's time has exceeded before the connection lease completes. 
            Complete,   //Connection lease process has completed or failed.
        }
        public CLResolutionState state { get; set; }
    }
}
