/*
 * Checks how AnalyticsEventService turns a launch result into analytics events, reading back what
 * was written through an AnalyticsFile that each test gets new. A success gives one event whose
 * properties must match exactly once the time is removed. A failure adds a session failure event
 * ahead of the launch event. A CAS switch that is off, or a blank transaction id, gives no event
 * at all.
 */
using System;
using System.Linq;
using Analytics;
using Lanrora.BaseClassLibrary.SessionAnalyticsEvent;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrora.Tests
{
    public sealed class AnalyticsEventServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds this per test, so each test writes to its own file, and Dispose deletes it.
        /// </summary>
        private readonly AnalyticsFile analytics = new AnalyticsFile();

        public void Dispose()
        {
            analytics.Dispose();
        }

        private static AnalyticsEventService Service(bool casEnabled = true)
        {
            // Store URL, store id and user name are fixed so the property JSON below can be
            // compared as one string; only the CAS switch varies.
            return new AnalyticsEventService(CtxAnalytics.GetAnalytics(), "https://store.example/", "sr-1", "alice", casEnabled);
        }

        [Fact]
        public void SuccessfulLaunchSendsOneCasEventWithStoreAndAppProperties()
        {
            Service().SendAnalyticsEvent(CASEventCode.SaaSApp_Launch_Success, "DOMAIN\\alice", "tx-1", "Mail", SaasAnalyticsConstant.SuccessStatusString);

            JObject sent = Assert.Single(analytics.Events());
            Assert.Equal("App.SaaS/Launch/", $"{sent["category"]}/{sent["action"]}/{sent["label"]}");
            var properties = (JObject)sent["properties"];
            // The time is the one value not known ahead, so it is checked to be within a minute of
            // now and then removed before the exact comparison.
            Assert.True(DateTime.UtcNow - (DateTime)properties["time"] < TimeSpan.FromMinutes(1));
            properties.Remove("time");
            Assert.Equal(
                "{\"launch_source\":\"inapp_launch\",\"store_id\":\"sr-1\",\"store_url\":\"https://store.example/\",\"store_username\":\"alice\"," +
                "\"component\":\"CWA_Native\",\"resource_name\":\"Mail\",\"user_sam_account_name\":\"DOMAIN\\\\alice\",\"transaction_id\":\"tx-1\"," +
                "\"successOrFailure\":\"Success\",\"type\":\"App.Saas.Launch\",\"code\":\"SaaSApp_Launch_Success\"," +
                "\"message\":\"Saas app launch is successful\",\"resolution\":\"No action needed.\"}",
                properties.ToString(Newtonsoft.Json.Formatting.None));
        }

        [Fact]
        public void FailedLaunchAlsoSendsTheSessionFailureEvent()
        {
            Service().SendAnalyticsEvent(CASEventCode.SaaSApp_Launch_Error_0003, "alice", "tx-2", "Mail", SaasAnalyticsConstant.FailureStatusString);

            // Order matters: the session failure event is written before the launch event.
            Assert.Equal(new[] { "session_failure/saasapplaunch_failure/Prelaunch request failed", "App.SaaS/Launch/" },
                analytics.Events().Select(e => $"{e["category"]}/{e["action"]}/{e["label"]}"));
            JToken properties = analytics.Single("Launch")["properties"];
            Assert.Equal("SaaSApp_Launch_Error_0003/Failure", $"{properties["code"]}/{properties["successOrFailure"]}");
        }

        [Theory]
        [InlineData(false, "tx-3")]
        [InlineData(true, " ")]
        public void NoCasEventWithCasOffOrWithoutTransactionId(bool casEnabled, string transactionId)
        {
            var properties = new SaasAnalyticsEventProperties(CASEventCode.SaaSApp_Launch_Success) { TransactionId = transactionId, SaasAppName = "Mail" };

            // A blank transaction id counts as missing here, the same as a CAS switch that is off;
            // either way nothing reaches the file.
            Assert.False(Service(casEnabled).SendCASEvent(properties));
            Assert.Empty(analytics.Events());
        }
    }
}
