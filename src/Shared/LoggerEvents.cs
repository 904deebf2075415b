/*
 * Defines the event argument types raised across the client for startup, account, login,
 * navigation, workspace, store and token milestones. Every type derives from BaseEventArgs, which
 * stamps the caller-supplied time and leaves the name empty for each constructor to fill in with a
 * fixed string. Those strings act as keys: the performance flows record each event's time under
 * its EventName and later look events up by the same literal text. A name here and its literal use
 * elsewhere must therefore stay identical. Several types also reduce a config URL to its host.
 */
using System;
using System.Runtime;
using System.Windows;

namespace Shared
{
    #region Performance Instrumentation
    /// <summary>
    /// Base for every payload. EventDateTime is the time the caller passes in, not the time the
    /// object is built, so all measured spans follow the caller's clock.
    /// </summary>
    public class BaseEventArgs : EventArgs
    {
        public DateTime EventDateTime { get; set; }

        public string EventName { get; set; }

        public BaseEventArgs(DateTime eventDateTime)
        {
            EventDateTime = eventDateTime;
            // This is left empty here because the base constructor runs before each derived
            // constructor, which then sets the fixed name.
            EventName = string.Empty;
        }
    }

    public class OnApplicationStartEventArgs : BaseEventArgs
    {
        public OnApplicationStartEventArgs(DateTime eventDateTime)
        : base(eventDateTime)
        {
            // The flows treat the presence of this name in their maps as a fresh process start.
            // Without it, a returning-user flow counts as a reload and GetNativeUILoadFlowInfo
            // marks the flow as partial.
            EventName = "OnApplicationStart";
        }
    }

    public class AddAccountWindowDisplayedEventArgs : BaseEventArgs
    {
        public AddAccountWindowDisplayedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "AddAccountWindowDisplayed";
        }
    }

    public class AddAccountFlowStartedEventArgs : BaseEventArgs
    {
        public AddAccountFlowStartedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "AddAccountFlowStarted";
        }
    }

    public class AddAccountFlowFinishedEventArgs : BaseEventArgs
    {
        public string serviceRecordId;
        public string gacsClientHandle;
        /// <summary>
        /// gacsClientHandle stays null when the caller omits it. The login flows keep only the
        /// first time this event arrives, because it can repeat.
        /// </summary>
        public AddAccountFlowFinishedEventArgs(DateTime eventDateTime, string serviceRecordId, string gacsClientHandle = null)
            : base(eventDateTime)
        {
            EventName = "AddAccountFlowFinished";
            this.serviceRecordId = serviceRecordId;
            this.gacsClientHandle = gacsClientHandle;
        }
    }

    public class LoginStartedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }

        /// <summary>
        /// This WorkspaceUrl becomes the workspace dimension sent with the timing payload, unless a
        /// later event replaces it.
        /// </summary>
        public LoginStartedEventArgs(DateTime eventDateTime, string workspaceUrl) 
            : base(eventDateTime)
        {
            WorkspaceUrl = workspaceUrl;
            EventName = "LoginStarted";
        }
    }

    public class LoginFinishedEventArgs : BaseEventArgs
    {
        public LoginInfo loginInfo;
        /// <summary>
        /// loginInfo must be non-null, since its fields are read and written. The constructor
        /// writes storeUrl back into that same object, so the caller's LoginInfo changes too.
        /// </summary>
        public LoginFinishedEventArgs(DateTime eventDateTime, LoginInfo loginInfo)
            : base(eventDateTime)
        {
            EventName = "LoginFinished";
            this.loginInfo = loginInfo;

            // Keeps only the host part of configUrl, dropping scheme, port and path. A null or
            // blank value gives an empty string. A non-blank value that is not an absolute URI
            // makes the Uri constructor throw, so the event cannot be built.
            this.loginInfo.storeUrl = string.IsNullOrWhiteSpace(this.loginInfo.configUrl) ? string.Empty : new Uri(this.loginInfo.configUrl).Host;
        }
    }

    public class LoginFailedEventArgs : BaseEventArgs
    {
        public LoginFailedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "LoginFailed";
        }
    }

    public class WorkspaceLoadStartedEventArgs : BaseEventArgs
    {
        public WorkspaceLoadStartedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "WorkspaceLoadStarted";
        }
    }

    public class WorkspaceLoadedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }
        public bool IsWebSaasAppEntitlement { get; set; }

        public WorkspaceLoadedEventArgs(string workspaceUrl, bool isWebSaasAppEntitlement, DateTime eventDateTime)
            : base(eventDateTime)
        {
            WorkspaceUrl = workspaceUrl;
            IsWebSaasAppEntitlement = isWebSaasAppEntitlement;
            EventName = "WorkspaceLoaded";
            EventDateTime = eventDateTime;
        }
    }

    public class MainUILoadStartedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }

        /// <summary>
        /// MainUI_LoadStarted is the end point of most native UI load times computed in
        /// GetNativeUILoadFlowInfo.
        /// </summary>
        public MainUILoadStartedEventArgs(string workspaceUrl, DateTime eventDateTime)
            : base(eventDateTime)
        {
            WorkspaceUrl = workspaceUrl;
            EventName = "MainUI_LoadStarted";
            EventDateTime = eventDateTime;
        }
    }

    public class WSUI_LoadedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }
        public bool IsWebSaasAppEntitlement { get; set; }

        /// <summary>
        /// The name WSUI_loaded, with a lower-case l, is the event whose arrival makes a login flow
        /// send its analytics payload. The flows also look it up by this exact text as the end of
        /// every workspace timing.
        /// </summary>
        public WSUI_LoadedEventArgs(string workspaceUrl, bool isWebSaasAppEntitlement, DateTime eventDateTime)
            : base(eventDateTime)
        {
            WorkspaceUrl = workspaceUrl;
            IsWebSaasAppEntitlement = isWebSaasAppEntitlement;
            EventName = "WSUI_loaded";
            EventDateTime = eventDateTime;
        }
    }

    public class LoginPageLoadStartedEventArgs : BaseEventArgs
    {
        public LoginPageLoadStartedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "LoginPageLoadStarted";
        }
    }

    /// <summary>
    /// Only the first time of this event is kept. Its presence makes a returning launch classify as
    /// login-needed.
    /// </summary>
    public class LoginPageLoadedEventArgs : BaseEventArgs
    {
        public LoginPageLoadedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "LoginPageLoaded";
        }
    }

    public class UrlNavigationStartedEventArgs : BaseEventArgs
    {
        public string Url { get; set; }
        public ulong NavigationId { get; set; }

        /// <summary>
        /// NavigationId links this start to its finish. The flows map each open id to its URL, so a
        /// later start reusing the id closes the earlier URL's span.
        /// </summary>
        public UrlNavigationStartedEventArgs(DateTime eventDateTime, string url, ulong navigationId)
            : base(eventDateTime)
        {
            EventName = "UrlNavigationStarted";
            Url = url;
            NavigationId = navigationId;
        }
    }

    public class UrlNavigationFinishedEventArgs : BaseEventArgs
    {
        public string Url { get; set; }
        public ulong NavigationId { get; set; }

        /// <summary>
        /// This produces a span only while the id is still open and a start time exists for this
        /// exact URL.
        /// </summary>
        public UrlNavigationFinishedEventArgs(DateTime eventDateTime, string url, ulong navigationId)
            : base(eventDateTime)
        {
            EventName = "UrlNavigationFinished";
            Url = url;
            NavigationId = navigationId;
        }
    }

    public class RefreshTokenFlowFinishedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }

        /// <summary>
        /// Its presence makes a returning launch classify as a token refresh, taking priority over
        /// a login page. Its WorkspaceUrl replaces the tracked workspace URL.
        /// </summary>
        public RefreshTokenFlowFinishedEventArgs(string workspaceUrl, DateTime eventDateTime)
         : base(eventDateTime)
        {
            EventName = "RefreshTokenFlowFinished";
            WorkspaceUrl = workspaceUrl;
        }
    }

    #endregion

    public class StoreSwitchEventArgs : BaseEventArgs
    {
        public bool IsWebSaasAppEntitlement { get; set; }

        /// <summary>
        /// StoreSwitch is the start point of the native UI load time for a reload, and for any flow
        /// type without its own case.
        /// </summary>
        public StoreSwitchEventArgs(bool isWebSaasAppEntitlement, DateTime eventDateTime)
            : base(eventDateTime)
        {
            IsWebSaasAppEntitlement = isWebSaasAppEntitlement;
            EventName = "StoreSwitch";
        }
    }

    public class StoreLogOffEventArgs : BaseEventArgs
    {
        public string storeUrl = null;
        public string configUrl = null;
        public bool IsExplicitLogOff { get; set; }

        public StoreLogOffEventArgs(DateTime eventDateTime, string configUrl, bool isExplicitLogOff = false)
            : base(eventDateTime)
        {
            this.EventName = "StoreLogOff";
            this.IsExplicitLogOff = isExplicitLogOff;

            // Unlike LoginFinishedEventArgs, a blank configUrl leaves storeUrl null rather than
            // empty. A non-blank value that is not an absolute URI throws from the Uri
            // constructor.
            this.storeUrl = string.IsNullOrWhiteSpace(configUrl) ? null : new Uri(configUrl).Host;
            this.configUrl = configUrl;
        }
    }

    public class StoreLogOffInitiatedEventArgs : BaseEventArgs
    {
        public string storeUrl = null;
        public string configUrl = null;
        public bool IsExplicitLogOff { get; set; }

        /// <summary>
        /// This carries the same fields and the same host rule as StoreLogOffEventArgs, under the
        /// separate name LogOffInitiated. This name is not in the performance event list.
        /// </summary>
        public StoreLogOffInitiatedEventArgs(DateTime eventDateTime, string configUrl, bool isExplicitLogOff = false)
            : base(eventDateTime)
        {
            this.EventName = "LogOffInitiated";
            this.IsExplicitLogOff = isExplicitLogOff;

            this.storeUrl = string.IsNullOrWhiteSpace(configUrl) ? null : new Uri(configUrl).Host;
            this.configUrl = configUrl;
        }
    }

    public class StoreDeletionEventArgs : BaseEventArgs
    {
        public string storeUrl = null;
        public string serviceRecordId = null;
        public string configUrl = null;

        public StoreDeletionEventArgs(DateTime eventDateTime, string configUrl, string serviceRecordId)
            : base(eventDateTime)
        {
            this.EventName = "StoreDeletion";

            // Same host rule: null for a blank configUrl, and an exception for a non-blank value
            // that is not an absolute URI.
            this.storeUrl = string.IsNullOrWhiteSpace(configUrl) ? null : new Uri(configUrl).Host;
            this.serviceRecordId = serviceRecordId;
            this.configUrl = configUrl;
        }
    }

    public class ExitEventArgs : BaseEventArgs
    {
        public ExitEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            this.EventName = "Exit";
        }
    }

    public class ResetOrUninstallEventArgs : BaseEventArgs
    {
        public ResetOrUninstallEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "ResetOrUninstall";
        }
    }


    public class AADSSOEventArgs : BaseEventArgs
    {
        public string aadData;

        public AADSSOEventArgs(DateTime eventDateTime, string args)
            : base(eventDateTime)
        {
            this.EventName = "AadSsoSetData";
            this.aadData = args;
        }
    }

    public class AADSSOAuthCodeEventArgs : BaseEventArgs
    {
        public string authCode;

        public AADSSOAuthCodeEventArgs(DateTime eventDateTime, string args)
            : base(eventDateTime)
        {
            this.EventName = "AadSsoAuthCode";
            this.authCode = args;
        }
    }

    public class PrimaryTokenUpdateEventArgs : BaseEventArgs
    {
        public string token;

        public PrimaryTokenUpdateEventArgs(DateTime eventDateTime, string token)
            : base(eventDateTime)
        {
            this.EventName = "PrimaryTokenUpdated";
            this.token = token;
        }
    }

    public class OIDCTokenUpdatedEventArgs : BaseEventArgs
    {
        public string token;

        public OIDCTokenUpdatedEventArgs(DateTime eventDateTime, string token)
            : base(eventDateTime)
        {
            this.EventName = "OIDCTokenUpdated";
            this.token = token;
        }
    }

    public class AuthenticationStartedEventArgs : BaseEventArgs
    {
        /// <summary>
        /// AuthenticationStarted and AuthenticationFinished bracket the TimeToAuthenticate figure
        /// in the native UI load info. The figure is zero if either is missing.
        /// </summary>
        public AuthenticationStartedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "AuthenticationStarted";
        }
    }

    public class AuthenticationFinishedEventArgs : BaseEventArgs
    {
        public AuthenticationFinishedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "AuthenticationFinished";
        }
    }

    public class MainFormInitializedEventArgs : BaseEventArgs
    {
        /// <summary>
        /// Paired with OnApplicationStart, this gives the TimeToStartup figure.
        /// </summary>
        public MainFormInitializedEventArgs(DateTime eventDateTime)
            : base(eventDateTime)
        {
            EventName = "MainFormInitialized";
        }
    }

    public class LeaseStatusEventArgs : BaseEventArgs
    {
        public string status;

        public LeaseStatusEventArgs(DateTime eventDateTime, string status)
            : base(eventDateTime)
        {
            this.EventName = "LeaseStatusEvent";
            this.status = status;
        }
    }
}
