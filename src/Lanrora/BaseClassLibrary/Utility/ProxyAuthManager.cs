using System.Net;
using System.Threading.Tasks;
using Lanrora.BaseClassLibrary.Utility.CredentialManagement;

namespace Lanrora.BaseClassLibrary.Utility
{
    /// <summary>
    /// Lets one request at a time prompt for proxy credentials. The state is shared by all
    /// instances.
    /// </summary>
    public class ProxyAuthManager
    {
        public static volatile ProxyAuthState proxyAuthState = ProxyAuthState.Unlocked;
        private const int LockPollInterval = 100;
        private readonly ICredentialManager credentialManager;

        public ProxyAuthManager(ICredentialManager credentialManager)
        {
            this.credentialManager = credentialManager;
        }

        public void SetProxyAuthState(ProxyAuthState state)
        {
            proxyAuthState = state;
        }

        /// <summary>
        /// Waits, without blocking a thread, while another request holds the prompt; false when the
        /// last prompt was cancelled.
        /// </summary>
        public async Task<bool> IsProxyAuthPromptRequired()
        {
            while (proxyAuthState == ProxyAuthState.Locked)
            {
                await Task.Delay(LockPollInterval);
            }
            return proxyAuthState != ProxyAuthState.Cancelled;
        }

        /// <summary>
        /// Asks the user for the proxy's credentials and saves them under the proxy's host; no
        /// credentials mean that the user cancelled.
        /// </summary>
        public void ProxyAuthenticationRequest(string proxyURL)
        {
            proxyAuthState = ProxyAuthState.Locked;
            NetworkCredential credential = null;
            try
            {
                credential = credentialManager.GetCredentialsFromUser(string.Empty, string.Empty, proxyURL);
                if (credential != null)
                {
                    credentialManager.SaveCredentialsIntoCredMan(proxyURL, credential.UserName, credential.Password);
                }
            }
            finally
            {
                proxyAuthState = credential == null ? ProxyAuthState.Cancelled : ProxyAuthState.Unlocked;
            }
        }
    }
}
