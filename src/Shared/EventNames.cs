namespace Shared
{
  public static class EventNames
  {
    /// <summary>
    /// Event names are sent as telemetry strings, so renaming one breaks matching on the receiving
    /// side. Mixed naming styles such as MainUI_LoadStarted and WSUI_loaded must be kept as they
    /// are.
    /// </summary>
    public const string OnApplicationStart = "OnApplicationStart";
    public const string AddAccountWindowDisplayed = "AddAccountWindowDisplayed";
    public const string AddAccountFlowStarted = "AddAccountFlowStarted";
    public const string AddAccountFlowFinished = "AddAccountFlowFinished";
    public const string LoginPageLoadStarted = "LoginPageLoadStarted";
    public const string LoginPageLoaded = "LoginPageLoaded";
    public const string LoginStarted = "LoginStarted";
    public const string LoginFinished = "LoginFinished";
    public const string LoginFailed = "LoginFailed";
    public const string WorkspaceLoadStarted = "WorkspaceLoadStarted";
    public const string WorkspaceLoaded = "WorkspaceLoaded";
    public const string UrlNavigationStarted = "UrlNavigationStarted";
    public const string UrlNavigationFinished = "UrlNavigationFinished";
    public const string RefreshTokenFlowFinished = "RefreshTokenFlowFinished";
    public const string StoreSwitch = "StoreSwitch";
    public const string StoreLogOff = "StoreLogOff";
    public const string StoreDeletion = "StoreDeletion";
    public const string MainUI_LoadStarted = "MainUI_LoadStarted";
    public const string WSUI_loaded = "WSUI_loaded";
    public const string AadSsoGetAccessToken = "AadSsoGetAccessToken";
    public const string AadSsoSetData = "AadSsoSetData";
    public const string AadSsoAuthCode = "AadSsoAuthCode";
    public const string PrimaryTokenUpdated = "PrimaryTokenUpdated";
    public const string OIDCTokenUpdated = "OIDCTokenUpdated";
    public const string Exit = "Exit";
    public const string ResetOrUninstall = "ResetOrUninstall";
    public const string AuthenticationStarted = "AuthenticationStarted";
    public const string AuthenticationFinished = "AuthenticationFinished";
    public const string MainFormInitialized = "MainFormInitialized";
    public const string LogOffInitiated = "LogOffInitiated";
    public const string LeaseStatusEvent = "LeaseStatusEvent";
  }

  /// <summary>
  /// Members are numbered implicitly from 0, so order matters if the value is stored or sent.
  /// </summary>
  public enum FlowType
  {
    FTU,
    RTU,
    RTUWithLoginNeeded,
    RTUWithTokenRefresh,
    Reload,
  }
}
