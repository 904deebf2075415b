/*
 * Checks EventManager's name-based subscriptions: handlers registered for LoginFinished run in
 * registration order with the raiser as sender, an event of another type reaches neither, and an
 * unregistered handler gets no further calls.
 */
using System;
using System.Collections.Generic;
using Shared;
using Xunit;

namespace Lanrora.Tests
{
    public class EventManagerTests
    {
        [Fact]
        public void RaisedEventsReachTheirSubscribersInOrderWithTheStoreHost()
        {
            var calls = new List<string>();
            EventHandler first = (sender, e) => calls.Add("first " + ((LoginFinishedEventArgs)e).loginInfo.storeUrl);
            EventHandler second = (sender, e) => calls.Add("second " + sender);
            var names = new List<string> { EventNames.LoginFinished };
            EventManager.Register(names, first);
            EventManager.Register(names, second);

            // The first handler expects storeUrl to be the host of configUrl, without scheme, port
            // or path.
            EventManager.RaiseEvent("ui", new LoginFinishedEventArgs(DateTime.Now, new LoginInfo { configUrl = "https://store.example:8443/config" }));
            EventManager.RaiseEvent("ui", new LoginFailedEventArgs(DateTime.Now));
            EventManager.Unregister(names, first);
            EventManager.RaiseEvent("ui", new LoginFinishedEventArgs(DateTime.Now, new LoginInfo()));
            EventManager.Unregister(names, second);

            // Three calls: two from the first event, one after first was removed, none from the
            // failure event.
            Assert.Equal(new[] { "first store.example", "second ui", "second ui" }, calls);
        }
    }
}
