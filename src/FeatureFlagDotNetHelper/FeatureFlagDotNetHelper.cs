using System;
using System.Collections.Generic;
using System.Linq;

namespace FeatureFlagDotNetHelper
{
    /// <summary>
    /// The feature-flag client. The flag service cannot be reached here, so the flags that are on
    /// are the names listed, comma-separated, in LANRORA_FEATURE_FLAGS; unset, all are off.
    /// </summary>
    public class FeatureFlagDotNetHelper
    {
        public const string FeatureFlagsVariable = "LANRORA_FEATURE_FLAGS";
        public const string PerformanceInstrumentation = "PerformanceInstrumentation";
        public const string AnalyticsBuffering = "AnalyticsBuffering";

        private static readonly FeatureFlagDotNetHelper instance = new FeatureFlagDotNetHelper();
        private HashSet<string> enabledFlags;

        public static FeatureFlagDotNetHelper GetFeatureFlagHelper()
        {
            return instance;
        }

        /// <summary>
        /// Reads the flags anew; the user key is not needed where the flags are a setting.
        /// </summary>
        public void Init(string userKey)
        {
            string flags = Environment.GetEnvironmentVariable(FeatureFlagsVariable) ?? string.Empty;
            enabledFlags = new HashSet<string>(flags.Split(',').Select(flag => flag.Trim()), StringComparer.OrdinalIgnoreCase);
        }

        public bool isPerformanceInstrumentationEnabled()
        {
            return IsEnabled(PerformanceInstrumentation);
        }

        public bool isAnalyticsBufferingEnabled()
        {
            return IsEnabled(AnalyticsBuffering);
        }

        private bool IsEnabled(string flag)
        {
            if (enabledFlags == null)
            {
                Init(string.Empty);
            }
            return enabledFlags.Contains(flag);
        }
    }
}
