/*
 * Plays a first-time-use login through EventManager with fixed times offset from one start time,
 * then checks what the performance instrumentation made of it. It reads the native-UI load flow
 * while the main UI is still loading, raises the WSUI loaded event, and then polls the JSON-lines
 * analytics file for a line holding the cwa_ftu value. The exit code is 0 when that line appears,
 * and 1 when no load info comes back or no line appears within about ten seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Analytics;
using Shared;

namespace LoginTelemetry
{
    /// <summary>
    /// Raises a first-time-use login through EventManager and shows what the login-flow telemetry
    /// makes of it. Run with LANRORA_FEATURE_FLAGS=PerformanceInstrumentation.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // Any Trace output written during the run appears on the console beside the results.
            Trace.Listeners.Add(new ConsoleTraceListener());

            // Without a file of the caller's, the events go to a fresh one of this run.
            string analyticsFile = Environment.GetEnvironmentVariable(CtxAnalytics.AnalyticsFileVariable);
            if (string.IsNullOrEmpty(analyticsFile))
            {
                analyticsFile = Path.Combine(Path.GetTempPath(), $"login-telemetry-{Guid.NewGuid():N}.jsonl");
                // The variable is set in this process's environment, and CtxAnalytics.Append reads
                // it on every event, so events are written to the same file this method polls
                // later.
                Environment.SetEnvironmentVariable(CtxAnalytics.AnalyticsFileVariable, analyticsFile);
            }

            PerformanceInstrumentation.Instance.RegisterForEvents();

            const string workspaceUrl = "https://workspace.example/";
            const string loginUrl = "https://login.example/authorize";
            // Every event time is an offset from this one value, so the gaps are fixed: for
            // example, the main UI load starts 5.5 s after application start and WSUI loaded comes
            // at 7 s.
            DateTime start = DateTime.Now;
            Raise(new OnApplicationStartEventArgs(start));
            Raise(new AddAccountWindowDisplayedEventArgs(start.AddSeconds(1.5)));
            Raise(new AddAccountFlowStartedEventArgs(start.AddSeconds(2)));
            // The start and finish get the same URL and the same number argument.
            Raise(new UrlNavigationStartedEventArgs(start.AddSeconds(2.2), loginUrl, 1));
            Raise(new UrlNavigationFinishedEventArgs(start.AddSeconds(3), loginUrl, 1));
            Raise(new AddAccountFlowFinishedEventArgs(start.AddSeconds(4), "store-1"));
            Raise(new LoginStartedEventArgs(start.AddSeconds(4.1), workspaceUrl));
            Raise(new LoginFinishedEventArgs(start.AddSeconds(5), new LoginInfo { configUrl = workspaceUrl + "config" }));
            Raise(new WorkspaceLoadStartedEventArgs(start.AddSeconds(5.2)));
            Raise(new MainUILoadStartedEventArgs(workspaceUrl, start.AddSeconds(5.5)));

            // Read while the main UI loads: WSUI_loaded sends the payload and clears the flows.
            NativeUILoadInfo loadInfo = PerformanceInstrumentation.Instance.GetNativeUILoadFlowInfo();
            if (loadInfo == null)
            {
                Console.WriteLine("Performance instrumentation is off: set LANRORA_FEATURE_FLAGS=PerformanceInstrumentation.");
                return 1;
            }
            Console.WriteLine($"Flow {loadInfo.FlowType}, partial {loadInfo.IsPartialFlow}, load time {loadInfo.LoadTime.TotalSeconds} s");

            Raise(new WSUI_LoadedEventArgs(workspaceUrl, false, start.AddSeconds(7)));

            // The file is polled rather than read once, so the line may land after RaiseEvent
            // returns; 100 attempts with 100 ms sleeps wait about 10 s plus the time spent
            // reading.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                // The value is matched with its quotes, so a longer value such as cwa_ftu_x does
                // not match, but any field whose value is exactly cwa_ftu does. LastOrDefault
                // takes the newest match, since a file supplied by the caller may hold lines from
                // earlier runs.
                string line = File.Exists(analyticsFile)
                    ? File.ReadLines(analyticsFile).LastOrDefault(l => l.Contains($"\"{CtxAnalyticsConst.ACTION_CWA_FTU}\""))
                    : null;
                if (line != null)
                {
                    Console.WriteLine("FTU event: " + line);
                    return 0;
                }
                Thread.Sleep(100);
            }
            Console.WriteLine("No FTU event was written to " + analyticsFile);
            return 1;
        }

        private static void Raise(BaseEventArgs e)
        {
            // The sender is always null; only the event args carry data.
            EventManager.RaiseEvent(null, e);
        }
    }
}
