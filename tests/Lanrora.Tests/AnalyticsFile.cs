using System;
using System.IO;
using System.Linq;
using System.Threading;
using Analytics;
using Newtonsoft.Json.Linq;
using Xunit;

// Tests share PerformanceInstrumentation, the registry and environment variables, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lanrora.Tests
{
    /// <summary>
    /// Points CtxAnalytics at a fresh file for one test and reads back the events written to it.
    /// </summary>
    public sealed class AnalyticsFile : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), $"lanrora-tests-{Guid.NewGuid():N}.jsonl");

        public AnalyticsFile()
        {
            Environment.SetEnvironmentVariable(CtxAnalytics.AnalyticsFileVariable, path);
        }

        public JObject[] Events()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(JObject.Parse).ToArray() : new JObject[0];
        }

        public JObject Single(string action)
        {
            return Assert.Single(Events(), e => (string)e["action"] == action);
        }

        /// <summary>
        /// Waits for an event sent from a background task.
        /// </summary>
        public JObject WaitFor(string action)
        {
            for (int attempt = 0; attempt < 100; attempt++)
            {
                JObject found = Events().FirstOrDefault(e => (string)e["action"] == action);
                if (found != null)
                {
                    // Let the sending task finish clearing the flows before the next step.
                    Thread.Sleep(100);
                    return found;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("No event " + action);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(CtxAnalytics.AnalyticsFileVariable, null);
            File.Delete(path);
        }
    }
}
