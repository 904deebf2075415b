using System;

namespace Shared
{
    /// <summary>
    /// Load times of the latest login flow, as GetNativeUILoadFlowInfo fills them.
    /// </summary>
    public class NativeUILoadInfo
    {
        public bool IsPartialFlow { get; set; }
        public FlowType FlowType { get; set; }
        public TimeSpan LoadTime { get; set; }
        public TimeSpan TimeToAuthenticate { get; set; }
        public TimeSpan TimeToStartup { get; set; }
    }
}
