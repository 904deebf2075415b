/*
 * Checks that AppReceiver calls pass straight to the receiver when PerfImprovementEnabled is off,
 * and otherwise wait for ReceiverRegisteredEvent. A call that returns a value blocks until the
 * event is set, while a queued call returns at once and runs later. Calls are seen through the
 * shared Calls list. Dispose turns the switch off and resets the event so the next test starts
 * unregistered.
 */
using System;
using System.Threading.Tasks;
using Lanrora.BaseClassLibrary.Shims;
using Xunit;

namespace Lanrora.Tests
{
    public sealed class AppReceiverTests : IDisposable
    {
        public void Dispose()
        {
            AppReceiver.PerfImprovementEnabled = false;
            AppReceiverShimsWrapper.ReceiverRegisteredEvent.Reset();
        }

        private static bool Called(string call)
        {
            // Calls is shared with the code under test, so it is read under its own lock.
            lock (AppReceiverShimsWrapper.Calls)
            {
                return AppReceiverShimsWrapper.Calls.Contains(call);
            }
        }

        [Fact]
        public async Task WithPerfImprovementACallWaitsForRegistrationThenReachesTheReceiver()
        {
            // A fresh id per run keeps these entries apart from calls left in the shared list by
            // earlier tests.
            string tx = Guid.NewGuid().ToString("N");
            uint first = AppReceiver.ShowLaunchBox("title", "text", tx + "-direct");
            Assert.True(Called($"ShowLaunchBox(title, text, {tx}-direct)"));

            AppReceiver.PerfImprovementEnabled = true;
            Task<uint> waiting = Task.Run(() => AppReceiver.ShowLaunchBox("title", "text", tx));
            await Task.Delay(200);
            Assert.False(waiting.IsCompleted);
            Assert.False(Called($"ShowLaunchBox(title, text, {tx})"));

            AppReceiverShimsWrapper.ReceiverRegisteredEvent.Set();
            // The direct call's result is the base, and the waiting call is expected to return one
            // more than it.
            Assert.Equal(first + 1, await waiting.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.True(Called($"ShowLaunchBox(title, text, {tx})"));
        }

        [Fact]
        public async Task WithPerfImprovementAQueuedCallReturnsAtOnceAndRunsAfterRegistration()
        {
            string url = $"https://{Guid.NewGuid():N}.invalid/";
            AppReceiver.PerfImprovementEnabled = true;

            AppReceiver.ConfigureCustomPortalFromAccountConfig(url);
            await Task.Delay(200);
            Assert.False(Called($"ConfigureCustomPortalFromAccountConfig({url})"));

            AppReceiverShimsWrapper.ReceiverRegisteredEvent.Set();
            for (int i = 0; i < 100 && !Called($"ConfigureCustomPortalFromAccountConfig({url})"); i++)
            {
                await Task.Delay(20);
            }
            Assert.True(Called($"ConfigureCustomPortalFromAccountConfig({url})"));
        }
    }
}
