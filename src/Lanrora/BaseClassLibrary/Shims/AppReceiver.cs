/*
 * Forwards calls to AppReceiverShimsWrapper, and when PerfImprovementEnabled is set it first waits
 * on AppReceiverShimsWrapper.ReceiverRegisteredEvent for most of them. Waiting calls go through
 * one of three helpers. The async helper queues the call on the thread pool and returns at once.
 * The two sync helpers block the caller until the event is set or the timeout passes, then run the
 * call inline. Each helper logs an exception instead of rethrowing it, and the value-returning
 * helper returns default(T) in its place. Methods that do not use a helper call the wrapper
 * directly, with no wait and no catch.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lanrora.Logger;



namespace Lanrora.BaseClassLibrary.Shims
{
    public static class AppReceiver
    {
		/// <summary>
		/// The sync helpers compare this with the calling thread's managed id only to log an error;
		/// a match does not skip the wait.
		/// </summary>
		public static int MainThreadId = 0;
		/// <summary>
		/// When false, every helper runs its delegate inline on the calling thread with no wait at
		/// all.
		/// </summary>
		public static bool PerfImprovementEnabled = false;
		/// <summary>
		/// Milliseconds, so each wait lasts at most 10 seconds. The bool returned by Wait is
		/// ignored, so the call still runs after a timeout, whether or not registration finished.
		/// </summary>
		public const int ReceiverRegistrationWaitTimeOut = 10000;
		/// <summary>
		/// ERROR_FUNCTION_FAILED, what DomainChangePassword gives when the native call throws.
		/// </summary>
		public const uint ErrorFunctionFailed = 1627;
	
		/// <summary>
		/// Runs the action after registration without blocking the caller. When
		/// PerfImprovementEnabled is false, the action runs inline and its exceptions reach the
		/// catch below.
		/// </summary>
		public static void ExecutePostReceiverRegistrationAsync(Action action) 
		{
			try 
			{
				if (PerfImprovementEnabled) 
				{
						// Fire and forget: the caller returns at once, and an exception inside the
						// task is logged by the continuation, since the surrounding try never sees it.
						_ = Task.Run(() => {
							AppReceiverShimsWrapper.ReceiverRegisteredEvent.Wait(ReceiverRegistrationWaitTimeOut);
							action?.Invoke();
						}).ContinueWith(t => Tracer.Misc.Error("Exception in ExecutePostReceiverRegistrationAsync. Error message : " + t.Exception?.ToString()), TaskContinuationOptions.OnlyOnFaulted);
				}
					else 
					{
						action?.Invoke();
					}
			}
			catch (Exception ex) 
			{
				// Reached only by synchronous failures: the inline branch, or a failure to queue
				// the task.
				Tracer.Misc.Error("Exception in ExecutePostReceiverRegistrationAsync. Error message : " + ex?.ToString());
			} 
			
		}

		/// <summary>
		/// Blocks for up to ReceiverRegistrationWaitTimeOut, then returns the function's result. On
		/// any exception it logs and returns default(T): false for bool, 0 for uint, null for
		/// uint?. Callers cannot tell that apart from a real result unless T leaves room for it, as
		/// DomainChangePassword does.
		/// </summary>
		public static T ExecutePostReceiverRegistrationSync<T>(Func<T> function) 
		{
			try 
			{ 
				if (PerfImprovementEnabled) 
				{ 
					// This check only logs. The Wait below still blocks the main thread for up to
					// 10 seconds when the event is unset.
					if (Thread.CurrentThread.ManagedThreadId == MainThreadId) {
						Tracer.Misc.Error("Error in ExecutePostReceiverRegistrationSync<T>: This function should not be called on the main thread. Waiting on main thread would hang the app." + function.ToString());
						Tracer.Misc.Error("ReceiverRegisteredEvent state set :" + AppReceiverShimsWrapper.ReceiverRegisteredEvent.IsSet.ToString());
					}
					// A set event returns at once, so once registration completes, later calls pay
					// no delay.
					AppReceiverShimsWrapper.ReceiverRegisteredEvent.Wait(ReceiverRegistrationWaitTimeOut);
					return function.Invoke();
				} 
				else 
					return function.Invoke();
			}
			catch (Exception ex)
			{
				Tracer.Misc.Error("Exception in ExecutePostReceiverRegistrationSync<T>. Error message : " + ex?.ToString());
			}
			return default(T); 
		}

		/// <summary>
		/// Same wait and logging as the generic overload, but a null action is skipped through the
		/// null-conditional call instead of throwing.
		/// </summary>
		public static void ExecutePostReceiverRegistrationSync(Action action)
		{
			try 
			{ 
				if (PerfImprovementEnabled) 
				{ 
					if (Thread.CurrentThread.ManagedThreadId == MainThreadId) {
						Tracer.Misc.Error("Error in ExecutePostReceiverRegistrationSync: This function should not be called on the main thread. Waiting on main thread would hang the app." + action.ToString());
						Tracer.Misc.Error("ReceiverRegisteredEvent state set :" + AppReceiverShimsWrapper.ReceiverRegisteredEvent.IsSet.ToString());
					}
					AppReceiverShimsWrapper.ReceiverRegisteredEvent.Wait(ReceiverRegistrationWaitTimeOut);
					action?.Invoke();
				} 
				else 
					action?.Invoke();
			}
			catch (Exception ex)
			{
				Tracer.Misc.Error("Exception in ExecutePostReceiverRegistrationSync. Error message : " + ex?.ToString());
			} 
			
		}
		
		/// <summary>
		/// Returns before configuration runs. A failure inside the queued task is only logged by
		/// the continuation, so the caller gets no signal.
		/// </summary>
		public static void ConfigureCR(String URL, int option, int windowHandle, String preservedRequestID, bool showHiddenAccounts = false)
        {
			ExecutePostReceiverRegistrationAsync(() => {
				AppReceiverShimsWrapper.ConfigureCR(URL, option, windowHandle, preservedRequestID, showHiddenAccounts);
			});
			
        }

        public static void TrustAccount(String accId, bool option)
        {
			ExecutePostReceiverRegistrationAsync(() =>
			{
				AppReceiverShimsWrapper.TrustAccount(accId, option);
			});
		}
		
		/// <summary>
		/// Bypasses the helpers: no registration wait, and exceptions from the wrapper reach the
		/// caller.
		/// </summary>
		public static bool IsJavaScriptEnabledInZone(uint dwZone) 
		{
			return AppReceiverShimsWrapper.IsJavaScriptEnabledInZone(dwZone);
		}

		public static bool Noop() 
		{
			return AppReceiverShimsWrapper.Noop();
		}

		/// <summary>
		/// Returns false both when the wrapper says so and when it throws.
		/// </summary>
		public static bool IsUsingLegacyVpn()
		{
			return ExecutePostReceiverRegistrationSync<bool>(() =>
			{
				return AppReceiverShimsWrapper.IsUsingLegacyVpn();
			});
		}

		public static int RJH_GetStatus()
		{
			return AppReceiverShimsWrapper.RJH_GetStatus();
		}

		/// <summary>
		/// Called directly, without waiting for ReceiverRegisteredEvent, unlike
		/// UnRegisterAppMonitor, which goes through the sync helper.
		/// </summary>
		public static bool RegisterAppMonitor(IntPtr handle, String title, bool wantConfig, bool wantLoginLogoffCallback, bool SelfServiceMode, String menulaunch, String menuconfig, String menuexit, String menudelpw, String menuRefresh)
        {
			return AppReceiverShimsWrapper.RegisterAppMonitor(handle, title, wantConfig, wantLoginLogoffCallback, SelfServiceMode, menulaunch, menuconfig, menuexit, menudelpw, menuRefresh);
		}

		/// <summary>
		/// The wrapper writes into primaryStoreID, and size is passed along unchanged as its
		/// capacity.
		/// </summary>
		public static void GetPrimaryStore (System.Text.StringBuilder primaryStoreID, int size)
		{
				AppReceiverShimsWrapper.GetPrimaryStore(primaryStoreID, size);
		}

		public static bool SyncWebSaasAppEntitlementStatus(bool isWebSaasAppEntitlement)
		{
			return AppReceiverShimsWrapper.SyncWebSaasAppEntitlementStatus(isWebSaasAppEntitlement);
		}

		/// <summary>
		/// The wrapper fills gatewayURL. On an exception the result is false and the caller gets no
		/// error.
		/// </summary>
		public static bool GetCurrentGatewayforStore(String store, System.Text.StringBuilder gatewayURL)
        {
			return ExecutePostReceiverRegistrationSync<bool>(() =>
			{
				return AppReceiverShimsWrapper.GetCurrentGatewayforStore(store, gatewayURL);
			});
		}

		/// <summary>
		/// Queued asynchronously, unlike ConfigureOnPremStoreFromAccountConfig and
		/// ConfigureCloudStoreFromAccountConfig, which block until done.
		/// </summary>
		public static void ConfigureCustomPortalFromAccountConfig(string storeUrl)
		{
			ExecutePostReceiverRegistrationAsync(() =>
			{
				AppReceiverShimsWrapper.ConfigureCustomPortalFromAccountConfig(storeUrl);
			});
		}
			
		/// <summary>
		/// Blocks the caller until registration or the timeout, then runs the configuration on the
		/// same thread.
		/// </summary>
		public static void ConfigureOnPremStoreFromAccountConfig(String roamingAccountsXML, String roamingAccountsUrl)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.ConfigureOnPremStoreFromAccountConfig(roamingAccountsXML, roamingAccountsUrl);
			});
		}
			
		public static void SendNotificationToClients()
		{
			ExecutePostReceiverRegistrationAsync(() =>
			{
				AppReceiverShimsWrapper.SendNotificationToClients();
			});
		}
			
		public static void AllowSetForegroundWindow(int dwProcessId)
		{
			ExecutePostReceiverRegistrationAsync(() =>
			{
				AppReceiverShimsWrapper.AllowSetForegroundWindow(dwProcessId);
			});
		}
			
		public static void CancelConfigureCR()
		{
			ExecutePostReceiverRegistrationAsync(() =>
			{
				AppReceiverShimsWrapper.CancelConfigureCR();
			});
		}
					
		/// <summary>
		/// Returns ErrorFunctionFailed when the call throws, since 0 would read as success.
		/// </summary>
		public static uint DomainChangePassword(string userName, string domainName, string oldPassword, string newPassword)
		{
			// Uses uint? as the type argument so that the helper's default(T) comes back as null
			// rather than 0, leaving the ?? operator able to spot a failure.
			return ExecutePostReceiverRegistrationSync<uint?>(() =>
			{
				return AppReceiverShimsWrapper.DomainChangePassword(userName, domainName, oldPassword, newPassword);
			}) ?? ErrorFunctionFailed;
		}
		
		/// <summary>
		/// On an exception this returns 0, and callers then pass that id on to
		/// CloseProgressNotification or UpdateLaunchBox.
		/// </summary>
		public static uint ShowProgressNotification(string title, string text, string transactionId = "", string iconPath = "", string appOrDesktopTitle = "", int isCloudAccount = -1)
        {
			return ExecutePostReceiverRegistrationSync<uint>(() =>
			{
				return AppReceiverShimsWrapper.ShowProgressNotification(title, text, transactionId, iconPath, appOrDesktopTitle, isCloudAccount);
			});
		}

		public static void CloseProgressNotification(uint id, string transactionId = "")
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.CloseProgressNotification(id, transactionId);
			});
		}

		public static void NotifyLaunchError(string transactionId, string errorMessage, string resourceTitle, string errorTitle = "", string errorCode = "", string storeUrl = "")
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.NotifyLaunchError(transactionId, errorMessage, resourceTitle, errorTitle, errorCode, storeUrl);
			});
		}

		/// <summary>
		/// Forwards to TrackErrorCodeFortheStore; the public name differs from the wrapper's.
		/// </summary>
		public static void SetLaunchErrorCode(string transactionId, string errorCode, string storeUrl = "") {
			ExecutePostReceiverRegistrationSync(() => {
				AppReceiverShimsWrapper.TrackErrorCodeFortheStore(transactionId, errorCode, storeUrl);
			});
		}

		public static void AddBreadCrumb(string transactionId, string breadCrumb) {
			ExecutePostReceiverRegistrationSync(() => {
				AppReceiverShimsWrapper.AddBreadCrumb(transactionId, breadCrumb);
			});
		}

		public static void ShouldEnableFixButton(string transactionId, string isEnabled)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.ShouldEnableFixButton(transactionId, isEnabled);
			});
		}

		public static void SetRemedyAndRecommendationForTheError(string transactionID, string recommendation, string remedy) 
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.SetRemedyAndRecommendationForTheError(transactionID, recommendation, remedy);
			});
		}

		public static void SetErrorComponentNameAndErrorCodeForTheError(string transactionID, string errorComponentName, string errorCode) 
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.SetErrorComponentNameAndErrorCodeForTheError(transactionID, errorComponentName, errorCode);
			});
		}

		public static void CloseLaunchBox(uint id, string transactionId)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.CloseLaunchBox(id, transactionId);
			});
		}

		public static void SetSSPErrorMsg(string transactionId, string errorText, int isIgnoreEngineError)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.SetSSPErrorMsg(transactionId, errorText, isIgnoreEngineError);
			});
		}
		
		/// <summary>
		/// Runs synchronously, so progress updates reach the wrapper in the order they are called
		/// from one thread.
		/// </summary>
		public static void UpdateLaunchBox(uint uID, uint progressCount, string title, string text, string transactionId, bool isCancelButtonEnabled)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.UpdateLaunchBox(uID, progressCount, title, text, transactionId, isCancelButtonEnabled);
			});
		}
		
		public static void UnRegisterAppMonitor()
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.UnRegisterAppMonitor();
			});
		}
		
		public static void RegisterMenu(int which)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.RegisterMenu(which);
			});
		}

		public static void AppReceiverLogonMenu(bool logon)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.AppReceiverLogonMenu(logon);
			});
		}

		public static void PopupNewApps(IntPtr handle, String title, String message)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.PopupNewApps(handle, title, message);
			});
		}
		
		public static void Bubble (String text, String title)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.Bubble(text, title);
			});
		}
		
		public static void ServiceRecordUpdate(String serviceRecord)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.ServiceRecordUpdate(serviceRecord);
			});
		}

		public static void ServiceRecordRemove(String serviceRecordId)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.ServiceRecordRemove(serviceRecordId);
			});
		}

		public static void EnableAccount(String accId, bool option)
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.EnableAccount(accId, option);
			});
		}
		
		/// <summary>
		/// A failed logoff and an exception both return false.
		/// </summary>
		public static bool AppReceiverLogoff()
		{
			return ExecutePostReceiverRegistrationSync<bool>(() =>
			{
				return AppReceiverShimsWrapper.AppReceiverLogoff();
			});
		}
		
		public static bool RestartCwaAndLaunchResource(string resourceName, string transactionId)
		{
			return ExecutePostReceiverRegistrationSync<bool>(() =>
			{
				return AppReceiverShimsWrapper.RestartCwaAndLaunchResource(resourceName, transactionId);
			});
		}

		public static void SetTokenServiceURL(String accountId, String url)
        {
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.SetTokenServiceURL(accountId, url);
			});
		}

		public static void ConfigureCloudStoreFromAccountConfig(String roamingAccountsXML, String roamingAccountsUrl, String roamingAccountsDigest)
        {
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.ConfigureCloudStoreFromAccountConfig(roamingAccountsXML, roamingAccountsUrl, roamingAccountsDigest);
			});
		}
			
		public static void AppReceiverLogoffVPN()
        {
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.AppReceiverLogoffVPN();
			});
		}

		public static void AppReceiverForceLogoff()
		{
			ExecutePostReceiverRegistrationSync(() =>
			{
				AppReceiverShimsWrapper.AppReceiverForceLogoff();
			});
		}

		/// <summary>
		/// Returns 0 when the wrapper throws.
		/// </summary>
		public static uint ConnectivityCheck(bool connect)
        {
			return ExecutePostReceiverRegistrationSync<uint>(() =>
			{
				return AppReceiverShimsWrapper.ConnectivityCheck(connect);
			});
		}

		/// <summary>
		/// Direct call: location is written only by the wrapper, and no registration wait applies.
		/// </summary>
		public static bool GetNetworkLocationForStore(string store, ref uint location)
        {
			return AppReceiverShimsWrapper.GetNetworkLocationForStore(store, ref location);
				}

		/// <summary>
		/// Returns 0 on an exception, the same value UpdateLaunchBox and CloseLaunchBox then
		/// receive as the id.
		/// </summary>
		public static uint ShowLaunchBox(string title, string text, string transactionId)
        {
			return ExecutePostReceiverRegistrationSync<uint>(() =>
			{
				return AppReceiverShimsWrapper.ShowLaunchBox(title, text, transactionId);
			});
		}

		public static bool StartBrowser(string cmdLine, string filename)
		{
			return AppReceiverShimsWrapper.StartBrowser(cmdLine, filename);
		}

		public static bool RebootMachine()
		{
			return AppReceiverShimsWrapper.RebootMachine();
		}

		public static bool FlushPinnedShortcut(string shortcutDir)
		{
			return AppReceiverShimsWrapper.FlushPinnedShortcut(shortcutDir);
		}

		public static String GetConfigForEmail(String email)
        {
			// Starts at IntPtr.Zero, so if the wrapper leaves it unset, PtrToStringUni returns
			// null.
			IntPtr p = System.IntPtr.Zero;
			AppReceiverShimsWrapper.GetConfigForEmail(email, out p);
			// Reads a null-terminated UTF-16 string from the pointer the wrapper returned.
			return Marshal.PtrToStringUni(p);
		}
			
		public static IntPtr SafeWindow_FindWindow(String ClassName, String Title)
        {
			return AppReceiverShimsWrapper.SafeWindow_FindWindow(ClassName, Title);
		}

		public static int RequireRelaunch()
		{
			return AppReceiverShimsWrapper.RequireRelaunch();
		}

		public static bool ExitWindowsEx(uint Flags, uint dwReason)
		{
			return AppReceiverShimsWrapper.ExitWindowsEx(Flags, dwReason);
		}
		
		public static int GetUrlZone(String szUrl)
		{
			return AppReceiverShimsWrapper.GetUrlZone(szUrl);
		}

		public static bool IsIEESCEnabled(bool bUserAdmin)
		{
			return AppReceiverShimsWrapper.IsIEESCEnabled(bUserAdmin);
		}

		public static bool IsSessionRecordingUrlPresent(bool enabled)
        {
			return AppReceiverShimsWrapper.IsSessionRecordingUrlPresent(enabled);
		}
	}
}
