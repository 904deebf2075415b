// Stand-in for the native Receiver's shims bridge, compiled on every system. It notes each call in
// Calls and answers with plain values; no native Receiver is reached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lanrora.BaseClassLibrary.Network;

namespace Lanrora.BaseClassLibrary.Shims
{
    /// <summary>
    /// Records each call and returns its type's default, except where noted.
    /// </summary>
    public static class AppReceiverShimsWrapper
    {
        /// <summary>
        /// Set when the Receiver has registered; never set by the stand-in itself.
        /// </summary>
        public static ManualResetEventSlim ReceiverRegisteredEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Calls received, as "Name(arg1, arg2)"; lock on it to read.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        private static int lastId;

        private static void Record(string name, params object[] args)
        {
            lock (Calls)
            {
                Calls.Add(name + "(" + string.Join(", ", args) + ")");
            }
        }

        /// <summary>
        /// LAN when the store's host is, or resolves to, a loopback or private address; Internet
        /// otherwise, including when it does not resolve.
        /// </summary>
        public static bool GetNetworkLocationForStore(string store, ref uint location)
        {
            Record(nameof(GetNetworkLocationForStore), store, location);
            location = (uint)(IsLocalHost(store) ? NetworkLocation.NetworkLocationLAN : NetworkLocation.NetworkLocationInternet);
            return true;
        }

        private static bool IsLocalHost(string store)
        {
            try
            {
                string host = store.Contains("://") ? new Uri(store).DnsSafeHost : store;
                return host.Length > 0 && Dns.GetHostAddresses(host).Any(IsPrivate);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsPrivate(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }
            byte[] b = address.GetAddressBytes();
            if (IPAddress.IsLoopback(address))
            {
                return true;
            }
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                return b[0] == 10 || (b[0] == 172 && (b[1] & 0xF0) == 16) || (b[0] == 192 && b[1] == 168);
            }
            return address.AddressFamily == AddressFamily.InterNetworkV6 && (b[0] & 0xFE) == 0xFC;
        }

        /// <summary>
        /// Returns ids counting up from 1, shared with ShowProgressNotification.
        /// </summary>
        public static uint ShowLaunchBox(string title, string text, string transactionId)
        {
            Record(nameof(ShowLaunchBox), title, text, transactionId);
            return (uint)Interlocked.Increment(ref lastId);
        }

        /// <summary>
        /// Returns ids counting up from 1, shared with ShowLaunchBox.
        /// </summary>
        public static uint ShowProgressNotification(string title, string text, string transactionId, string iconPath, string appOrDesktopTitle, int isCloudAccount)
        {
            Record(nameof(ShowProgressNotification), title, text, transactionId, iconPath, appOrDesktopTitle, isCloudAccount);
            return (uint)Interlocked.Increment(ref lastId);
        }

        /// <summary>
        /// Leaves the pointer at IntPtr.Zero, so no configuration is found.
        /// </summary>
        public static void GetConfigForEmail(string email, out IntPtr config)
        {
            Record(nameof(GetConfigForEmail), email);
            config = IntPtr.Zero;
        }

        public static bool IsJavaScriptEnabledInZone(uint dwZone)
        {
            Record(nameof(IsJavaScriptEnabledInZone), dwZone);
            return false;
        }

        public static bool Noop()
        {
            Record(nameof(Noop));
            return false;
        }

        public static bool IsUsingLegacyVpn()
        {
            Record(nameof(IsUsingLegacyVpn));
            return false;
        }

        public static int RJH_GetStatus()
        {
            Record(nameof(RJH_GetStatus));
            return 0;
        }

        public static bool RegisterAppMonitor(IntPtr handle, string title, bool wantConfig, bool wantLoginLogoffCallback, bool SelfServiceMode, string menulaunch, string menuconfig, string menuexit, string menudelpw, string menuRefresh)
        {
            Record(nameof(RegisterAppMonitor), handle, title, wantConfig, wantLoginLogoffCallback, SelfServiceMode, menulaunch, menuconfig, menuexit, menudelpw, menuRefresh);
            return false;
        }

        public static bool SyncWebSaasAppEntitlementStatus(bool isWebSaasAppEntitlement)
        {
            Record(nameof(SyncWebSaasAppEntitlementStatus), isWebSaasAppEntitlement);
            return false;
        }

        public static bool GetCurrentGatewayforStore(string store, StringBuilder gatewayURL)
        {
            Record(nameof(GetCurrentGatewayforStore), store, gatewayURL);
            return false;
        }

        public static uint DomainChangePassword(string userName, string domainName, string oldPassword, string newPassword)
        {
            Record(nameof(DomainChangePassword), userName, domainName, oldPassword, newPassword);
            return 0;
        }

        public static bool AppReceiverLogoff()
        {
            Record(nameof(AppReceiverLogoff));
            return false;
        }

        public static bool RestartCwaAndLaunchResource(string resourceName, string transactionId)
        {
            Record(nameof(RestartCwaAndLaunchResource), resourceName, transactionId);
            return false;
        }

        public static uint ConnectivityCheck(bool connect)
        {
            Record(nameof(ConnectivityCheck), connect);
            return 0;
        }

        public static bool StartBrowser(string cmdLine, string filename)
        {
            Record(nameof(StartBrowser), cmdLine, filename);
            return false;
        }

        public static bool RebootMachine()
        {
            Record(nameof(RebootMachine));
            return false;
        }

        public static bool FlushPinnedShortcut(string shortcutDir)
        {
            Record(nameof(FlushPinnedShortcut), shortcutDir);
            return false;
        }

        public static IntPtr SafeWindow_FindWindow(string ClassName, string Title)
        {
            Record(nameof(SafeWindow_FindWindow), ClassName, Title);
            return IntPtr.Zero;
        }

        public static int RequireRelaunch()
        {
            Record(nameof(RequireRelaunch));
            return 0;
        }

        public static bool ExitWindowsEx(uint Flags, uint dwReason)
        {
            Record(nameof(ExitWindowsEx), Flags, dwReason);
            return false;
        }

        public static int GetUrlZone(string szUrl)
        {
            Record(nameof(GetUrlZone), szUrl);
            return 0;
        }

        public static bool IsIEESCEnabled(bool bUserAdmin)
        {
            Record(nameof(IsIEESCEnabled), bUserAdmin);
            return false;
        }

        public static bool IsSessionRecordingUrlPresent(bool enabled)
        {
            Record(nameof(IsSessionRecordingUrlPresent), enabled);
            return false;
        }

        public static void ConfigureCR(string URL, int option, int windowHandle, string preservedRequestID, bool showHiddenAccounts) => Record(nameof(ConfigureCR), URL, option, windowHandle, preservedRequestID, showHiddenAccounts);
        public static void TrustAccount(string accId, bool option) => Record(nameof(TrustAccount), accId, option);
        public static void GetPrimaryStore(StringBuilder primaryStoreID, int size) => Record(nameof(GetPrimaryStore), primaryStoreID, size);
        public static void ConfigureCustomPortalFromAccountConfig(string storeUrl) => Record(nameof(ConfigureCustomPortalFromAccountConfig), storeUrl);
        public static void ConfigureOnPremStoreFromAccountConfig(string roamingAccountsXML, string roamingAccountsUrl) => Record(nameof(ConfigureOnPremStoreFromAccountConfig), roamingAccountsXML, roamingAccountsUrl);
        public static void SendNotificationToClients() => Record(nameof(SendNotificationToClients));
        public static void AllowSetForegroundWindow(int dwProcessId) => Record(nameof(AllowSetForegroundWindow), dwProcessId);
        public static void CancelConfigureCR() => Record(nameof(CancelConfigureCR));
        public static void CloseProgressNotification(uint id, string transactionId) => Record(nameof(CloseProgressNotification), id, transactionId);
        public static void NotifyLaunchError(string transactionId, string errorMessage, string resourceTitle, string errorTitle, string errorCode, string storeUrl) => Record(nameof(NotifyLaunchError), transactionId, errorMessage, resourceTitle, errorTitle, errorCode, storeUrl);
        public static void TrackErrorCodeFortheStore(string transactionId, string errorCode, string storeUrl) => Record(nameof(TrackErrorCodeFortheStore), transactionId, errorCode, storeUrl);
        public static void AddBreadCrumb(string transactionId, string breadCrumb) => Record(nameof(AddBreadCrumb), transactionId, breadCrumb);
        public static void ShouldEnableFixButton(string transactionId, string isEnabled) => Record(nameof(ShouldEnableFixButton), transactionId, isEnabled);
        public static void SetRemedyAndRecommendationForTheError(string transactionID, string recommendation, string remedy) => Record(nameof(SetRemedyAndRecommendationForTheError), transactionID, recommendation, remedy);
        public static void SetErrorComponentNameAndErrorCodeForTheError(string transactionID, string errorComponentName, string errorCode) => Record(nameof(SetErrorComponentNameAndErrorCodeForTheError), transactionID, errorComponentName, errorCode);
        public static void CloseLaunchBox(uint id, string transactionId) => Record(nameof(CloseLaunchBox), id, transactionId);
        public static void SetSSPErrorMsg(string transactionId, string errorText, int isIgnoreEngineError) => Record(nameof(SetSSPErrorMsg), transactionId, errorText, isIgnoreEngineError);
        public static void UpdateLaunchBox(uint uID, uint progressCount, string title, string text, string transactionId, bool isCancelButtonEnabled) => Record(nameof(UpdateLaunchBox), uID, progressCount, title, text, transactionId, isCancelButtonEnabled);
        public static void UnRegisterAppMonitor() => Record(nameof(UnRegisterAppMonitor));
        public static void RegisterMenu(int which) => Record(nameof(RegisterMenu), which);
        public static void AppReceiverLogonMenu(bool logon) => Record(nameof(AppReceiverLogonMenu), logon);
        public static void PopupNewApps(IntPtr handle, string title, string message) => Record(nameof(PopupNewApps), handle, title, message);
        public static void Bubble(string text, string title) => Record(nameof(Bubble), text, title);
        public static void ServiceRecordUpdate(string serviceRecord) => Record(nameof(ServiceRecordUpdate), serviceRecord);
        public static void ServiceRecordRemove(string serviceRecordId) => Record(nameof(ServiceRecordRemove), serviceRecordId);
        public static void EnableAccount(string accId, bool option) => Record(nameof(EnableAccount), accId, option);
        public static void SetTokenServiceURL(string accountId, string url) => Record(nameof(SetTokenServiceURL), accountId, url);
        public static void ConfigureCloudStoreFromAccountConfig(string roamingAccountsXML, string roamingAccountsUrl, string roamingAccountsDigest) => Record(nameof(ConfigureCloudStoreFromAccountConfig), roamingAccountsXML, roamingAccountsUrl, roamingAccountsDigest);
        public static void AppReceiverLogoffVPN() => Record(nameof(AppReceiverLogoffVPN));
        public static void AppReceiverForceLogoff() => Record(nameof(AppReceiverForceLogoff));
    }
}
