/*
 * Drives the PerformanceInstrumentation singleton by raising application events through
 * EventManager, with times offset from a fixed start. Each test then reads the native UI load
 * summary and the analytics payload sent when the workspace UI reports loaded. The feature flag is
 * set before RegisterForEvents and cleared after UnregisterForEvents, and xUnit runs the
 * constructor and Dispose around every test. As a result, each test subscribes the shared instance
 * afresh and starts from reset flows.
 */
using System;
using System.Collections.Generic;
using Analytics;
using Newtonsoft.Json.Linq;
using Shared;
using Xunit;

namespace Lanrora.Tests
{
    public sealed class PerformanceInstrumentationTests : IDisposable
    {
        private const string WorkspaceUrl = "https://workspace.example/";
        /// <summary>
        /// The payloads sent during a test are read back from here by WaitFor, and the object is
        /// disposed at the end of each test.
        /// </summary>
        private readonly AnalyticsFile analytics = new AnalyticsFile();
        /// <summary>
        /// This is the base instant; At turns offsets in seconds into event times measured from it.
        /// </summary>
        private readonly DateTime start = new DateTime(2026, 12, 1, 9, 0, 0);

        public PerformanceInstrumentationTests()
        {
            // The flag must be in place before registering. TheFlagOffGivesNoLoadInfo shows that
            // the value seen at registration decides whether any load info exists.
            Environment.SetEnvironmentVariable("LANRORA_FEATURE_FLAGS", "PerformanceInstrumentation");
            PerformanceInstrumentation.Instance.RegisterForEvents();
            // A run starts with both flows in place and empty, as after an earlier login.
            Raise(new OnApplicationStartEventArgs(start));
            Raise(new LoginFailedEventArgs(start));
        }

        public void Dispose()
        {
            PerformanceInstrumentation.Instance.UnregisterForEvents();
            Environment.SetEnvironmentVariable("LANRORA_FEATURE_FLAGS", null);
            analytics.Dispose();
        }

        private static void Raise(BaseEventArgs e)
        {
            EventManager.RaiseEvent(null, e);
        }

        private DateTime At(double seconds)
        {
            return start.AddSeconds(seconds);
        }

        [Fact]
        public void FirstTimeUseGivesItsLoadTimeAndSendsItsPayloadOnWorkspaceLoaded()
        {
            Raise(new OnApplicationStartEventArgs(At(0)));
            Raise(new AddAccountWindowDisplayedEventArgs(At(1.5)));
            Raise(new AddAccountFlowStartedEventArgs(At(2)));
            Raise(new UrlNavigationStartedEventArgs(At(2.5), "https://login.example/a", 7));
            Raise(new UrlNavigationFinishedEventArgs(At(3.5), "https://login.example/a", 7));
            Raise(new AddAccountFlowFinishedEventArgs(At(4), "store"));
            Raise(new WorkspaceLoadStartedEventArgs(At(5)));
            Raise(new MainUILoadStartedEventArgs(WorkspaceUrl, At(5.5)));

            // The summary is read after the main UI load starts but before WSUI reports loaded.
            // Because application start was seen, the first-time-use flow counts as complete.
            NativeUILoadInfo info = PerformanceInstrumentation.Instance.GetNativeUILoadFlowInfo();
            Assert.Equal(FlowType.FTU, info.FlowType);
            Assert.False(info.IsPartialFlow);
            Assert.Equal(TimeSpan.FromSeconds(1.5), info.LoadTime);

            // WSUI loaded at 8 s ends the flow and sends its payload. The expected timeToWorkspace
            // of 3.0 matches 8 minus the workspace load start at 5, and timeToFinishAuth of 1.0
            // matches the navigation from 2.5 to 3.5.
            Raise(new WSUI_LoadedEventArgs(WorkspaceUrl, false, At(8)));
            JObject sent = analytics.WaitFor(CtxAnalyticsConst.ACTION_CWA_FTU);
            Assert.Equal(CtxAnalyticsConst.CATEGORY_PERFORMANCE, (string)sent["category"]);
            Assert.Equal(WorkspaceUrl, (string)sent["properties"][CtxAnalyticsConst.CUSTOM_DIMENSION_WORKSPACE_URL]);
            // The label holds a JSON document stored as a string, so it has to be parsed a second
            // time.
            JObject label = JObject.Parse((string)sent["label"]);
            Assert.True((bool)label["loginType"]);
            Assert.Equal(2.0, (double)label["timeToLoginPage"]);
            Assert.Equal(1.0, (double)label["timeToFinishAuth"]);
            Assert.Equal(3.0, (double)label["timeToWorkspace"]);
            // The navigation start and finish share a URL and id 7, and together they count as one
            // URL.
            Assert.Equal(1, (int)label["numUrlsForAuth"]);
            Assert.Equal(7.5, (double)label["totalTimeToWorkspace"]);

            // The payload ends the FTU flow: the next run is read from the RTU flow.
            Assert.Equal(FlowType.Reload, PerformanceInstrumentation.Instance.GetNativeUILoadFlowInfo().FlowType);
        }

        [Fact]
        public void FirstTimeUseWithoutApplicationStartIsPartialAndTimedFromTheAccountWindow()
        {
            // Without application start the flow is partial. Its 3 s load time is main UI start at
            // 4 minus the account window at 1.
            Raise(new AddAccountWindowDisplayedEventArgs(At(1)));
            Raise(new MainUILoadStartedEventArgs(WorkspaceUrl, At(4)));

            NativeUILoadInfo info = PerformanceInstrumentation.Instance.GetNativeUILoadFlowInfo();
            Assert.Equal(FlowType.FTU, info.FlowType);
            Assert.True(info.IsPartialFlow);
            Assert.Equal(TimeSpan.FromSeconds(3), info.LoadTime);
        }

        /// <summary>
        /// Each row gives the marker event to raise, the expected flow type, the load time in
        /// seconds and the analytics action. An empty marker means no extra event is raised.
        /// </summary>
        public static IEnumerable<object[]> ReturningUserRuns()
        {
            yield return new object[] { "", FlowType.RTU, 2.0, CtxAnalyticsConst.ACTION_CWA_RTU_LOGIN_NOT_NEEDED };
            yield return new object[] { EventNames.LoginPageLoaded, FlowType.RTUWithLoginNeeded, 1.0, CtxAnalyticsConst.ACTION_CWA_RTU_LOGIN_NEEDED };
            yield return new object[] { EventNames.RefreshTokenFlowFinished, FlowType.RTUWithTokenRefresh, 1.0, CtxAnalyticsConst.ACTION_CWA_RTU_TOKEN_REFRESH_NEEDED };
            yield return new object[] { EventNames.StoreSwitch, FlowType.Reload, 1.0, CtxAnalyticsConst.ACTION_CWA_RTU_LOGIN_NEEDED };
        }

        [Theory]
        [MemberData(nameof(ReturningUserRuns))]
        public void EachReturningUserTypeHasItsLoadTimeAndItsAction(string marker, FlowType expectedType, double loadSeconds, string expectedAction)
        {
            // Only the store-switch row skips application start, which is why only that row
            // expects a partial flow.
            if (marker != EventNames.StoreSwitch)
            {
                Raise(new OnApplicationStartEventArgs(At(0)));
            }
            if (marker == EventNames.LoginPageLoaded)
            {
                Raise(new LoginPageLoadedEventArgs(At(1)));
            }
            else if (marker == EventNames.RefreshTokenFlowFinished)
            {
                Raise(new RefreshTokenFlowFinishedEventArgs(WorkspaceUrl, At(1)));
            }
            else if (marker == EventNames.StoreSwitch)
            {
                Raise(new StoreSwitchEventArgs(false, At(1)));
            }
            Raise(new WorkspaceLoadStartedEventArgs(At(1.5)));
            Raise(new MainUILoadStartedEventArgs(WorkspaceUrl, At(2)));

            NativeUILoadInfo info = PerformanceInstrumentation.Instance.GetNativeUILoadFlowInfo();
            Assert.Equal(expectedType, info.FlowType);
            // Each expected time matches the main UI start at 2 s minus the marker at 1 s, or
            // minus application start at 0 when there is no marker.
            Assert.Equal(TimeSpan.FromSeconds(loadSeconds), info.LoadTime);
            Assert.Equal(marker == EventNames.StoreSwitch, info.IsPartialFlow);

            Raise(new WSUI_LoadedEventArgs(WorkspaceUrl, false, At(3)));
            // A store switch reports a Reload flow, yet it is expected to send the login-needed
            // action.
            JObject sent = analytics.WaitFor(expectedAction);
            Assert.Equal(WorkspaceUrl, (string)sent["properties"][CtxAnalyticsConst.CUSTOM_DIMENSION_WORKSPACE_URL]);
        }

        [Fact]
        public void LoginFailedClearsBothFlows()
        {
            Raise(new OnApplicationStartEventArgs(At(0)));
            Raise(new AddAccountWindowDisplayedEventArgs(At(1)));
            Raise(new MainUILoadStartedEventArgs(WorkspaceUrl, At(2)));
            // A login failure after the main UI start clears the first-time-use progress. The
            // summary drops back to a partial reload with zero load time.
            Raise(new LoginFailedEventArgs(At(3)));

            NativeUILoadInfo info = PerformanceInstrumentation.Instance.GetNativeUILoadFlowInfo();
            Assert.Equal(FlowType.Reload, info.FlowType);
            Assert.True(info.IsPartialFlow);
            Assert.Equal(TimeSpan.Zero, info.LoadTime);
        }

        [Fact]
        public void TheFlagOffGivesNoLoadInfo()
        {
            // The flag is read at registration, so the instance is unregistered and registered
            // again before the new value takes effect. With the flag off, the summary is null.
            PerformanceInstrumentation.Instance.UnregisterForEvents();
            Environment.SetEnvironmentVariable("LANRORA_FEATURE_FLAGS", "AnalyticsBuffering");
            PerformanceInstrumentation.Instance.RegisterForEvents();

            Assert.Null(PerformanceInstrumentation.Instance.GetNativeUILoadFlowInfo());
        }
    }
}
