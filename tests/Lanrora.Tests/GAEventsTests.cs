/*
 * Checks the event names, labels and properties that GAEvents writes through CtxAnalytics, read
 * back from an AnalyticsFile. Local app count and whitelist events are limited to once a day by
 * send times kept under a current-user registry key. The constructor therefore records those
 * values, and whether the key existed, then clears them; Dispose puts them back or deletes a key
 * it created. Tests run one at a time because they share the registry and the analytics file
 * variable.
 */
using System;
using System.Linq;
using Analytics;
using Lanrora.BaseClassLibrary.Analytics;
using Lanrora.BaseClassLibrary.Registry;
using Lanrora.BaseClassLibrary.Shims;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanrora.Tests
{
    public sealed class GAEventsTests : IDisposable
    {
        private const string KeyPath = @"Software\Obrotro\Lanrora";
        /// <summary>
        /// Registry value names holding the last send time of the count event and of the whitelist
        /// event.
        /// </summary>
        private static readonly string[] SendTimes = { "LastLocalAppCountSendTime", "LastLocalAppWhitelistSendTime" };
        private readonly AnalyticsFile analytics = new AnalyticsFile();
        /// <summary>
        /// The same analytics instance is passed to every GAEvents call in a test.
        /// </summary>
        private readonly ICtxAnalytics instance = CtxAnalytics.GetAnalytics();
        private readonly bool keyExisted;
        private readonly object[] savedTimes;

        public GAEventsTests()
        {
            using (IRegistryKey key = LiveRegistry.Static.CurrentUser.OpenSubKey(KeyPath))
            {
                keyExisted = key != null;
                // With no key, each saved value is null.
                savedTimes = SendTimes.Select(name => key?.GetValue(name)).ToArray();
            }
            // The key is there as on an installed machine, with no send recorded yet.
            using (IRegistryKey key = LiveRegistry.Static.CurrentUser.CreateSubKey(KeyPath))
            {
                Array.ForEach(SendTimes, name => key.DeleteValue(name, false));
            }
        }

        public void Dispose()
        {
            using (IRegistryKey key = LiveRegistry.Static.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetOrDeleteValue(SendTimes[0], savedTimes[0]);
                key.SetOrDeleteValue(SendTimes[1], savedTimes[1]);
            }
            // Only a key this fixture created is removed, so a key that was there before stays.
            if (!keyExisted)
            {
                LiveRegistry.Static.CurrentUser.DeleteSubKeyTree(KeyPath);
            }
            analytics.Dispose();
        }

        private static string Line(JObject e)
        {
            // Category, action, label and compact properties joined by slashes; with no properties
            // the line ends in a slash.
            return $"{e["category"]}/{e["action"]}/{e["label"]}/{e["properties"]?.ToString(Newtonsoft.Json.Formatting.None)}";
        }

        [Fact]
        public void StoreAndAccountEventsAreWrittenWithTheirLabelsAndProperties()
        {
            const string url = "https://store.example/Store/discovery";
            var store = new StoreProperties { ConfigUrl = url, IsCloudAccount = true, AuthmanLiteSupported = true };
            Assert.True(GAEvents.SendUserLoginSuccessEventsToAnalytics(instance, store));
            Assert.True(GAEvents.SendAppConfigSettingsFetchedEvent(instance, "user@store.example", false, false));
            Assert.True(GAEvents.SendAccountMigrationPageAction(instance, true, url));
            Assert.True(GAEvents.SendAccountMigrationStatus(instance, false, url));
            Assert.True(GAEvents.SendAccountMigrationStoreRemovalInfo(instance, url));
            Assert.True(GAEvents.SendAccountMigrationSwitchStoreInfo(instance, url));
            // Unknown writes nothing; only the timeout reason appears in the expected list, as
            // server_timeout.
            GAEvents.LogOfflineBannerReasonGAEvent(instance, GAEvents.OfflineBannerReason.Unknown);
            GAEvents.LogOfflineBannerReasonGAEvent(instance, GAEvents.OfflineBannerReason.TimeoutOccured);
            Assert.True(GAEvents.SendSilentLaunchInitiationEventtoGA(instance, url));
            // Only the file name without folder or extension is kept as the label, notepad.
            Assert.True(GAEvents.SendLaunchLocalAppEvent(instance, "/opt/apps/notepad.exe"));

            // Migration and silent launch events carry the store URL as config_url.
            string config = "{\"config_url\":\"" + url + "\"}";
            // Nine lines in send order for ten calls, since the Unknown banner reason writes no
            // event.
            Assert.Equal(new[]
            {
                "store/cloud_store/store.example/{\"authenticationsdktype\":\"authenticationsdk_liteversion\",\"is_tokensaving_enabled\":\"False\"}",
                "add_account/config_ftu_email/user@store.example/{\"app_config_settings_fetched\":\"False\"}",
                "account_migration/account_migration_page/account_migration_accepted/" + config,
                "account_migration/account_migration_status/account_migration_failed/" + config,
                "account_migration/account_migration_store_removed/account_migration_store_removed/" + config,
                "account_migration/account_migration_store_switched/account_migration_store_switched/" + config,
                "connectionlease/offlinebanner_reason/server_timeout/",
                "hdx_session/quick_launch/silent_launch_initiated/" + config,
                "discover_local_app/launch_local_app/notepad/",
            }, analytics.Events().Select(Line));
        }

        /// <summary>
        /// When protection is active the value names which of anti key logging and anti screen
        /// capture are on; when inactive the property is left out.
        /// </summary>
        [Theory]
        [InlineData(true, true, true, "app_protection_both_enabled")]
        [InlineData(true, true, false, "app_protection_anti_key_logging_enabled")]
        [InlineData(true, false, true, "app_protection_anti_screen_capture_enabled")]
        [InlineData(true, false, false, "app_protection_none_enabled")]
        [InlineData(false, true, true, null)]
        public void AppProtectionValueFollowsBothFlagsWhenActive(bool active, bool antiKeyLogging, bool antiScreenCapture, string expected)
        {
            var store = new StoreProperties { ConfigUrl = "https://onprem.example/", AppProtectionActive = active, AntiKeyLoggingEnabled = antiKeyLogging, AntiScreenCaptureEnabled = antiScreenCapture };
            Assert.True(GAEvents.SendUserLoginSuccessEventsToAnalytics(instance, store));

            JObject sent = analytics.Single(CtxAnalyticsConst.ACTION_ON_PREM_STORE);
            Assert.Equal(expected, (string)sent["properties"][CtxAnalyticsConst.CUSTOM_DIMENSION_APP_PROTECTION_ENABLED_TYPE]);
            // No other property is written for an on-prem store, so the count is 1 or 0.
            Assert.Equal(expected == null ? 0 : 1, ((JObject)sent["properties"]).Count);
        }

        [Fact]
        public void LocalAppCountAndWhitelistAreEachSentOnceADay()
        {
            // 137 falls in the 100-149 bucket; a second call the same day is refused and writes
            // nothing.
            Assert.True(GAEvents.SendGetLocalAppCountEvent(instance, 137));
            Assert.False(GAEvents.SendGetLocalAppCountEvent(instance, 3));
            // The whitelist label is the count followed by file names stripped of their folders:
            // 2,viewer.exe,editor.exe.
            Assert.True(GAEvents.SendGetLocalAppWhitelistEvent(instance, new[] { "/opt/a/viewer.exe", "editor.exe" }));
            Assert.False(GAEvents.SendGetLocalAppWhitelistEvent(instance, new[] { "other.exe" }));

            Assert.Equal(new[] { "discover_local_app/get_local_app_count/100-149/", "discover_local_app/get_local_app_whitelist/2,viewer.exe,editor.exe/" },
                analytics.Events().Select(Line));
        }

        /// <summary>
        /// A send 23 hours ago blocks a new one and 25 hours ago allows it, so the limit is a full
        /// day since the last send.
        /// </summary>
        [Theory]
        [InlineData(23, false)]
        [InlineData(25, true)]
        public void CountIsSentAgainOnlyAfterAWholeDay(int hoursAgo, bool sent)
        {
            using (IRegistryKey key = LiveRegistry.Static.CurrentUser.OpenSubKey(KeyPath, true))
            {
                // Stored as DateTime.ToString text in the current culture, the form the code under
                // test is expected to read.
                key.SetValue(SendTimes[0], DateTime.Now.AddHours(-hoursAgo).ToString());
            }

            Assert.Equal(sent, GAEvents.SendGetLocalAppCountEvent(instance, 50));
            // 50 lands in the 50-99 bucket.
            Assert.Equal(sent ? new[] { "50-99" } : new string[0], analytics.Events().Select(e => (string)e["label"]));
        }

        [Fact]
        public void LocalAppCountIsSentWhenTheKeyDoesNotExistYet()
        {
            // With the whole key deleted, the count must be treated as never sent; Dispose
            // recreates the key.
            LiveRegistry.Static.CurrentUser.DeleteSubKeyTree(KeyPath);

            Assert.True(GAEvents.SendGetLocalAppCountEvent(instance, 0));
            // 0 falls in the lowest bucket, 0-49.
            Assert.Equal("0-49", (string)analytics.Single(CtxAnalyticsConst.ACTION_GET_LOCAL_APP_COUNT)["label"]);
        }

        [Fact]
        public void LogonEventCarriesTheStoreAndAsksTheReceiverForTheGateway()
        {
            int before;
            // The count before the call lets the assert look only at calls this test caused.
            lock (AppReceiverShimsWrapper.Calls)
            {
                before = AppReceiverShimsWrapper.Calls.Count;
            }

            Assert.True(GAEvents.SendUserLoginSuccessEventsToCAS(instance, "https://store.example/", "sr-1", "alice"));

            lock (AppReceiverShimsWrapper.Calls)
            {
                // The gateway lookup gets the store URL and an empty second argument.
                Assert.Equal(new[] { "GetCurrentGatewayforStore(https://store.example/, )" }, AppReceiverShimsWrapper.Calls.Skip(before));
            }
            // The stand-in finds no gateway, so gatewayUrl is left out.
            Assert.Equal("account/logon//{\"store_id\":\"sr-1\",\"store_url\":\"https://store.example/\",\"store_username\":\"alice\"}",
                Line(analytics.Single(CtxAnalyticsConst.ACTION_LOGON)));
        }
    }
}
