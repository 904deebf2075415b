namespace Lanrora.BaseClassLibrary.Shims;

// Interface for AppReceiverWrapper
public interface IAppReceiverWrapper
{
    void TrustAccount(string id, bool accept);

    /// <summary>
    /// preservedRequestID defaults to an empty string so that existing callers that pass no request
    /// id keep working.
    /// </summary>
    void ConfigureCR(string URL, int option, int windowHandle = 0, string preservedRequestID = ""/*Empty string are passed to have compatibility with previous arguments*/, bool showHiddenAccounts = false);

    void CancelConfigureCR();

    void SendNotificationToClients();

    void AllowSetForegroundWindow(int id);
}
