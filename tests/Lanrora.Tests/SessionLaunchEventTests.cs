/*
 * Checks that SessionLaunchEvent turns launch and connection-lease details into analytics events,
 * which the tests read back from an AnalyticsFile. Each test builds a sender and launch properties
 * from fixed values and calls the send methods. It then compares what was recorded for the
 * ICA-download and AAD-token actions. Field order matters, because whole payloads are compared as
 * compact JSON strings.
 */
using System;
using System.Linq;
using Analytics;
using Lanrora.BaseClassLibrary.SessionLaunchEvent;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrora.Tests
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so every test gets its own
    /// AnalyticsFile, and Dispose releases it after that test.
    /// </summary>
    public sealed class SessionLaunchEventTests : IDisposable
    {
        private readonly AnalyticsFile analytics = new AnalyticsFile();

        public void Dispose()
        {
            analytics.Dispose();
        }

        /// <summary>
        /// The store URL, store id and username set here come back as the store_* fields. Passing
        /// false for casEnabled stops any event from being sent.
        /// </summary>
        private static SessionLaunchEvent Sender(bool casEnabled = true)
        {
            return new SessionLaunchEvent(CtxAnalytics.GetAnalytics(), "https://store.example/", "sr-1", "alice", casEnabled);
        }

        /// <summary>
        /// Gives a successful launch with every field filled in except ErrorCode and the user
        /// principal name, so user_upn is sent as null.
        /// </summary>
        private static SessionLaunchAnalyticsProperties Launch(string transactionId = "tx-1")
        {
            return new SessionLaunchAnalyticsProperties { TransactionId = transactionId, LaunchResult = LaunchResult.Success, ResourceId = "r-1", ResourceName = "Desktop", CwaVersion = "1.0", WindowsVersion = "os-1", UserSAMAccountName = "alice", UserSID = "S-1" };
        }

        /// <summary>
        /// The time field changes on every run, so it is only checked to be within a minute of now
        /// and then removed. The rest is serialized without whitespace so it can be compared to a
        /// literal string.
        /// </summary>
        private string Sent(string action)
        {
            var properties = (JObject)analytics.Single(action)["properties"];
            Assert.True(DateTime.UtcNow - (DateTime)properties["time"] < TimeSpan.FromMinutes(1));
            properties.Remove("time");
            return properties.ToString(Newtonsoft.Json.Formatting.None);
        }

        [Fact]
        public void PoiStatusAndTokenFetchEventsCarryTheStoreLaunchAndLeaseProperties()
        {
            SessionLaunchEvent sender = Sender();
            SessionLaunchAnalyticsProperties launch = Launch();
            // Shows how odd inputs come out in the payload. A null status and an empty logout time
            // both appear as "Not Available", and only "success", the text after the semicolon, is
            // kept from the sync time.
            sender.SetConnectionLeasingProperties(launch, "True", "True", "False", null, "30/04 09:00", "01/05 10:00;success", "");

            Assert.True(sender.SendSessionLaunchPOIStatusCasEvent(launch));
            Assert.True(sender.SendAADAccessTokenFetchCasEvent(launch, true));

            // Both events begin with these four store fields, in this order.
            const string store = "{\"launch_source\":\"inapp_launch\",\"store_id\":\"sr-1\",\"store_url\":\"https://store.example/\",\"store_username\":\"alice\",";
            Assert.Equal(store +
                "\"session_launch\":\"yes\",\"component\":\"CWA_Native\",\"destination_component\":\"WSP\",\"rcg_enabled\":\"False\",\"is_cloud_store\":\"True\"," +
                "\"is_connection_lease_folder_present\":\"False\",\"last_clsync_cycle_completed_status\":\"Not Available\",\"shield_enabled\":\"True\"," +
                "\"cl_sync_last_success\":\"30/04 09:00\",\"last_clsync_time\":\"success\",\"last_logged_out_time\":\"Not Available\"," +
                "\"user_sam_account_name\":\"alice\",\"resource_id\":\"r-1\",\"sender_version\":\"1.0\",\"sender_platform\":\"os-1\",\"resource_name\":\"Desktop\"," +
                "\"user_upn\":null,\"transaction_id\":\"tx-1\",\"type\":\"connect\",\"code\":\"CWA-ICADOWNLOAD_SUCCESS\"," +
                "\"message\":\"ICA file downloaded successfully.\",\"launch_trigger\":\"User\",\"user_sid\":\"S-1\"}",
                Sent(CtxAnalyticsConst.ACTION_ICA_FILE_DOWNLOAD));
            // The AAD token event carries only the store fields, transaction, sender details and
            // the fetch result.
            Assert.Equal(store +
                "\"transaction_id\":\"tx-1\",\"sender_version\":\"1.0\",\"sender_platform\":\"os-1\",\"aad_accesstoken_fetched\":\"success\"}",
                Sent(CtxAnalyticsConst.ACTION_AADSSO));
        }

        [Fact]
        public void ErrorCodeIsAppendedToTheMessageAndTokenFailureIsReported()
        {
            SessionLaunchAnalyticsProperties launch = Launch();
            // SessionLimitExceeded maps to code CWA-ICADOWNLOAD_ERR_00009, and the error code "42"
            // is added to the end of the message.
            launch.LaunchResult = LaunchResult.SessionLimitExceeded;
            launch.ErrorCode = "42";

            Assert.True(Sender().SendSessionLaunchPOIStatusCasEvent(launch));
            // Passing false for the fetch result is reported as "failure".
            Assert.True(Sender().SendAADAccessTokenFetchCasEvent(launch, false));

            JToken sent = analytics.Single(CtxAnalyticsConst.ACTION_ICA_FILE_DOWNLOAD)["properties"];
            Assert.Equal("CWA-ICADOWNLOAD_ERR_00009 Maximum session limit reached. Error Code: 42", $"{sent["code"]} {sent["message"]}");
            Assert.Equal("failure", (string)analytics.Single(CtxAnalyticsConst.ACTION_AADSSO)["properties"]["aad_accesstoken_fetched"]);
        }

        /// <summary>
        /// "01/05 10:00;failure" gives "failure". A value without a semicolon, or null, gives "Not
        /// Available".
        /// </summary>
        [Theory]
        [InlineData("01/05 10:00;failure", "failure")]
        [InlineData("01/05 10:00", "Not Available")]
        [InlineData(null, "Not Available")]
        public void LastClSyncStatusIsThePartAfterTheSemicolon(string lastClSyncTime, string expected)
        {
            SessionLaunchAnalyticsProperties launch = Launch();
            Sender().SetConnectionLeasingProperties(launch, "True", "True", "True", "done", "t", lastClSyncTime, "t");

            Assert.True(Sender().SendSessionLaunchPOIStatusCasEvent(launch));
            Assert.Equal(expected, (string)analytics.Single(CtxAnalyticsConst.ACTION_ICA_FILE_DOWNLOAD)["properties"]["last_clsync_time"]);
        }

        /// <summary>
        /// Cases: CAS switched off, or a transaction id that is only a space.
        /// </summary>
        [Theory]
        [InlineData(false, "tx-2")]
        [InlineData(true, " ")]
        public void NoEventWithCasOffOrWithoutTransactionId(bool casEnabled, string transactionId)
        {
            SessionLaunchEvent sender = Sender(casEnabled);

            Assert.False(sender.SendSessionLaunchPOIStatusCasEvent(Launch(transactionId)));
            Assert.False(sender.SendAADAccessTokenFetchCasEvent(Launch(transactionId), true));
            // Both calls returning false must also leave nothing recorded.
            Assert.Empty(analytics.Events());
        }
    }
}
