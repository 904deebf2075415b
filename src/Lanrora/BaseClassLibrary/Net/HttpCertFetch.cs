/*
 * Retrieves the TLS server certificate that a URL presents. GetCertificate issues a GET through
 * HTTPFetch.Fetch with a FetchCertHttpClient. That client's WinHttpHandler validation callback
 * stores the certificate during the handshake, and the stored certificate is read back once the
 * fetch completes. Cleanup runs in the finally block whether the fetch succeeds or throws.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.Net
{
    [SupportedOSPlatform("windows")]
    public static class HttpCertFetch
    {
        /// <summary>
        /// Returns null when the fetch throws. It also returns null when no TLS handshake took
        /// place, for example for a plain http URL, because the captured field is never set.
        /// </summary>
        public static async Task<X509Certificate2> GetCertificate(string url,
            FetchCertHttpClient fetchCertHttpClient = null)
        {
            if (fetchCertHttpClient == null)
            {
                fetchCertHttpClient = new FetchCertHttpClient();
            }

            try
            {
                await HTTPFetch.Fetch(new FetchParams
                {
                    Method = "GET",
                    Url = url
                }, fetchCertHttpClient);

                return fetchCertHttpClient.getCertificate();
            }
            catch (System.Exception ex)
            {
                Tracer.BaseClassLibrary.Error("Exception in GetCertificate: " + ex.Message);
            }
            finally
            {
                fetchCertHttpClient.CleanUpHttpClient();
            }

            return null;
        }
    }

    [SupportedOSPlatform("windows")]
    public class FetchCertHttpClient : FetchHttpClientBase
    {
        /// <summary>
        /// Set only inside the validation callback; it remains null until a TLS handshake happens
        /// on this client's handler.
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;

        public override void InstantiateHttpClientHandler(System.Net.ICredentials credentials, bool proxyEnabled,
            bool enableWindowsAuthentication = false, bool includeClientCertificate = false)
        {
            // The handler is created only once, so arguments passed on later calls have no effect
            // on the existing handler.
            if (winHttpHandler == null)
            {
                winHttpHandler = new System.Net.Http.WinHttpHandler
                {
                    WindowsProxyUsePolicy =
                        proxyEnabled
                            ? System.Net.Http.WindowsProxyUsePolicy.UseWinInetProxy
                            : System.Net.Http.WindowsProxyUsePolicy.DoNotUseProxy,
                    CookieUsePolicy = System.Net.Http.CookieUsePolicy.IgnoreCookies,
                    DefaultProxyCredentials = credentials,
                    AutomaticRedirection = false,
                    ReceiveHeadersTimeout = System.TimeSpan.FromSeconds(60),
                    ReceiveDataTimeout = System.TimeSpan.FromSeconds(60),
                    ServerCertificateValidationCallback = (requestMessage, certificate, chain, sslErrors) =>
                    {
                        if (certificate != null)
                        {
                            // Captured before the validation result is returned, so the field
                            // holds the last certificate seen whether or not it passed.
                            this.certificate = new X509Certificate2(certificate);
                        }

                        // Only a handshake with no SSL policy errors is accepted; any error
                        // rejects the connection.
                        return sslErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                };
            }
        }

        public X509Certificate2 getCertificate()
        {
            return certificate;
        }
    }
}
