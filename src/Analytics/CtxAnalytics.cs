/*
 * Writes analytics events as one compact JSON object per line, through the single shared instance
 * that GetAnalytics returns. Both logging methods build the same base object, holding the UTC time
 * in round-trip format, category, action, label and value; the property variant adds a properties
 * object and the custom-event flag. Append finds the target file on each call, serialises the
 * write under a static lock, and turns any failure into the 0 result.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Analytics
{
    /// <summary>
    /// The analytics service cannot be reached here, so each event is appended as one JSON line to
    /// the file named by LANRORA_ANALYTICS_FILE, else to analytics.jsonl in the local application
    /// data folder.
    /// </summary>
    public class CtxAnalytics : ICtxAnalytics
    {
        public const string AnalyticsFileVariable = "LANRORA_ANALYTICS_FILE";

        private static readonly CtxAnalytics instance = new CtxAnalytics();
        /// <summary>
        /// The lock is static, so appends from all threads of this process are serialised; it does
        /// not coordinate with other processes writing the same file.
        /// </summary>
        private static readonly object fileLock = new object();

        public static ICtxAnalytics GetAnalytics()
        {
            return instance;
        }

        public int LogEvent(string category, string action, string label, int value)
        {
            return Append(NewEvent(category, action, label, value));
        }

        public int LogEventWithProperties(string category, string action, string label, int value, AnalyticsProperty[] properties, int propertyCount, bool isCustomEvent)
        {
            JObject analyticsEvent = NewEvent(category, action, label, value);
            JObject eventProperties = new JObject();
            // Take stops at the array's end, so a propertyCount larger than the array sends every
            // entry, and zero or a negative count sends none. A repeated name keeps its last
            // value. A null array throws here, outside Append's catch.
            foreach (AnalyticsProperty property in properties.Take(propertyCount))
            {
                eventProperties[property.propertyName] = property.propertyValue;
            }
            analyticsEvent["properties"] = eventProperties;
            // nameof writes the key as isCustomEvent.
            analyticsEvent[nameof(isCustomEvent)] = isCustomEvent;
            return Append(analyticsEvent);
        }

        private static JObject NewEvent(string category, string action, string label, int value)
        {
            // The time is when the event is logged, in UTC, not any time carried by the event
            // itself.
            return new JObject
            {
                ["time"] = DateTime.UtcNow.ToString("o"),
                ["category"] = category,
                ["action"] = action,
                ["label"] = label,
                ["value"] = value
            };
        }

        private static int Append(JObject analyticsEvent)
        {
            try
            {
                // The variable is read on every call, so a change to it takes effect from the next
                // event.
                string path = Environment.GetEnvironmentVariable(AnalyticsFileVariable);
                if (string.IsNullOrEmpty(path))
                {
                    // The Create option makes the folder if it is missing, so the append does not
                    // fail for lack of it.
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                    path = Path.Combine(folder, "analytics.jsonl");
                }
                // Formatting.None keeps the whole object on one line, which keeps the file one
                // event per line.
                string line = analyticsEvent.ToString(Formatting.None) + Environment.NewLine;
                lock (fileLock)
                {
                    File.AppendAllText(path, line);
                }
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
