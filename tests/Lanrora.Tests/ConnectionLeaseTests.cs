/*
 * Covers the static registries of LaunchHandler and ProgressUIHandler and the events they raise. A
 * LaunchHandler found by resource id sends each launch type to its matching event and is expected
 * to be gone from the registry afterwards. A ProgressUIHandler is kept by launch box id, counts
 * InProgress events, holds a session id, and raises a Timeout event unless completion comes first.
 * Ids 41 and resource-1 are process-wide, so each test removes what it adds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lanrora.BaseClassLibrary.ConnectionLease;
using Xunit;

namespace Lanrora.Tests
{
    public class ConnectionLeaseTests
    {
        [Fact]
        public void LaunchEventsReachTheHandlerOfTheirResourceOnce()
        {
            var raised = new List<string>();
            var handler = new LaunchHandler();
            handler.OnRaiseResumeIcaLaunch += (sender, e) => raised.Add("resume");
            handler.OnSuccessfulTelemetryLaunch += (sender, e) => raised.Add("success " + ((LaunchTypeEventArgs)e).errorCode);
            // A subscriber that throws must not stop later events: the CLExpired event raised
            // after it is still recorded.
            handler.OnFailedTelemetryLaunch += (sender, e) => throw new InvalidOperationException("subscriber fault");
            handler.OnRaiseCLExpired += (sender, e) => raised.Add("expired");
            LaunchHandler.Add("resource-1", handler);

            LaunchHandler found = LaunchHandler.GetLaunchHandler("resource-1");
            found.RaiseEvent(new LaunchTypeEventArgs { launchType = LaunchTypeEventArgs.LaunchTypeEvent.ResumeIcaLaunch });
            found.RaiseEvent(new LaunchTypeEventArgs { launchType = LaunchTypeEventArgs.LaunchTypeEvent.TelemetryLaunchSucceeded, errorCode = "0" });
            found.RaiseEvent(new LaunchTypeEventArgs { launchType = LaunchTypeEventArgs.LaunchTypeEvent.TelemetryLaunchFailed });
            found.RaiseEvent(new LaunchTypeEventArgs { launchType = LaunchTypeEventArgs.LaunchTypeEvent.CLExpired });

            Assert.Same(handler, found);
            // Three entries for four events: the failed-launch subscriber throws and adds nothing.
            Assert.Equal(new[] { "resume", "success 0", "expired" }, raised);
            // After the lookup and the events the resource has no handler left, so a second lookup
            // gives null.
            Assert.Null(LaunchHandler.GetLaunchHandler("resource-1"));
        }

        [Fact]
        public void ProgressCountsRetriesAndKeepsTheSessionIdOfItsLaunchBox()
        {
            // The five-minute timeout lies far beyond the test's run, so no Timeout event disturbs
            // the count.
            var handler = new ProgressUIHandler(TimeSpan.FromMinutes(5));
            var states = new List<CLResolutionEventArgs.CLResolutionState>();
            handler.OnCLResolutionEvent += (sender, e) => states.Add(e.state);
            // Id 41 is global state; the finally block removes it even if an assert fails.
            ProgressUIHandler.Add(41, handler);
            try
            {
                ProgressUIHandler.Get(41).RaiseEvent(new CLResolutionEventArgs { state = CLResolutionEventArgs.CLResolutionState.InProgress });
                ProgressUIHandler.Get(41).RaiseEvent(new CLResolutionEventArgs { state = CLResolutionEventArgs.CLResolutionState.InProgress });
                ProgressUIHandler.SetCLSessionId(41, 9001);
                // Id 42 has no handler, so setting its session id changes nothing and reading it
                // gives 0.
                ProgressUIHandler.SetCLSessionId(42, 1);

                // Two InProgress events give a try count of 2.
                Assert.Equal(2u, handler.GetCLResolutionTryCount());
                Assert.Equal(9001, ProgressUIHandler.GetCLSessionId(41));
                Assert.Equal(0, ProgressUIHandler.GetCLSessionId(42));
                Assert.Equal(2, states.Count);
            }
            finally
            {
                ProgressUIHandler.Remove(41);
            }
            Assert.Null(ProgressUIHandler.Get(41));
        }

        [Fact]
        public void TheTimeoutIsRaisedAndNoneFollowsCompletion()
        {
            var timedOut = new ManualResetEventSlim();
            var waiting = new ProgressUIHandler(TimeSpan.FromMilliseconds(50));
            waiting.OnCLResolutionEvent += (sender, e) =>
            {
                if (e.state == CLResolutionEventArgs.CLResolutionState.Timeout)
                {
                    timedOut.Set();
                }
            };
            // No event is raised here: the 50 ms timer alone must fire Timeout within five
            // seconds.
            Assert.True(timedOut.Wait(TimeSpan.FromSeconds(5)));

            int lateTimeouts = 0;
            var completed = new ProgressUIHandler(TimeSpan.FromMilliseconds(50));
            completed.OnCLResolutionEvent += (sender, e) =>
            {
                if (e.state == CLResolutionEventArgs.CLResolutionState.Timeout)
                {
                    Interlocked.Increment(ref lateTimeouts);
                }
            };
            // Completing before the 50 ms timeout runs out must cancel it; the 200 ms sleep gives
            // a stray timer time to fire.
            completed.RaiseEvent(new CLResolutionEventArgs { state = CLResolutionEventArgs.CLResolutionState.Complete });
            Thread.Sleep(200);
            Assert.Equal(0, lateTimeouts);
        }
    }
}
