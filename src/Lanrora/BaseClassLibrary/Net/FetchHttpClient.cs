/*
 * Wraps a WinHttpHandler-based HttpClient that is built lazily and then reused until it is torn
 * down on purpose. The abstract base holds the handler and the client. A subclass creates the
 * handler in InstantiateHttpClientHandler, and the base wraps it in a client only if no client
 * exists yet, so the settings from the first call stay in force until CleanUpHttpClient clears
 * both fields. Both SendAsync overloads turn a 407 proxy response into an HttpRequestException
 * that carries that status. Alongside sit the keys and error codes used in fetch results, and a
 * lookup that gives HttpResponseHeader values their wire spelling.
 */
using Lanrora.Logger;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Lanrora.BaseClassLibrary.Net
{
	/// <summary>
	/// Holds one handler and the single HttpClient built over it; InstantiateHttpClient must have
	/// run before SendAsync or SetClientCertificate, because both use these fields directly.
	/// </summary>
	[SupportedOSPlatform("windows")]
    public abstract class FetchHttpClientBase
    {
        /// <summary>
        /// Set by the subclass in InstantiateHttpClientHandler; the base only reads it, to build
        /// the client and to add certificates.
        /// </summary>
        protected WinHttpHandler winHttpHandler;
        private HttpClient httpClient;
        
        /// <summary>
        /// Implementations create winHttpHandler from these arguments; the base builds a client
        /// afterwards only when the field is non-null.
        /// </summary>
        public abstract void InstantiateHttpClientHandler(ICredentials credentials, bool proxyEnabled, bool enableWindowsAuthentication = false, bool includeClientCertificate = false);
        public virtual void InstantiateHttpClient(ICredentials credentials, bool proxyEnabled, bool enableWindowsAuthentication = false, bool includeClientCertificate = false)
        {
            //Multiple Instantiation of a client within a fetch process should be prevented and single one should be used
            InstantiateHttpClientHandler(credentials, proxyEnabled, enableWindowsAuthentication, includeClientCertificate);

            // A client that already exists is kept, so different credentials take effect only
            // after CleanUpHttpClient has cleared both fields.
            if (winHttpHandler != null && httpClient == null)
            { 
                // Passing true makes the client own the handler, so disposing the client in
                // CleanUpHttpClient also disposes the handler.
                httpClient = new HttpClient(winHttpHandler, true);
            }
        }

        /// <summary>
        /// Disposes the client, if there is one, and forgets it and its handler.
        /// </summary>
        public virtual void CleanUpHttpClient()
        {
            httpClient?.Dispose();
            // Null will ensure Garbage collector will have handle to collect handler in next cycle
            winHttpHandler = null;
            // With both fields null, the next InstantiateHttpClient call builds a fresh handler
            // and client from its own arguments.
            httpClient = null;
        }

        /// <summary>
        /// Statuses other than 407, including redirects and errors, come back as ordinary
        /// responses; only 407 becomes an exception, which HTTPFetch.IsExceptionProxyAuthRequired
        /// recognises to start its proxy retry.
        /// </summary>
        public virtual async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            HttpResponseMessage response = await httpClient.SendAsync(request);

            if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
            {
                throw new HttpRequestException(response.ReasonPhrase, null, HttpStatusCode.ProxyAuthenticationRequired);
            }
            return response;
        }

        /// <summary>
        /// Same as the overload above but cancellable; HTTPFetch passes a token that fires after
        /// its timeout for selected hosts.
        /// </summary>
        public virtual async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken);

            if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
            {
                throw new HttpRequestException(response.ReasonPhrase, null, HttpStatusCode.ProxyAuthenticationRequired);
            }
            return response;
        }

        /// <summary>
        /// Adds to the current handler's collection, so it must run after the handler exists and
        /// again after each rebuild.
        /// </summary>
        public void SetClientCertificate(X509Certificate2 certificate)
        {
            winHttpHandler.ClientCertificates.Add(certificate);
        }
    }

	[SupportedOSPlatform("windows")]
    public class FetchHttpClient : FetchHttpClientBase
    {
        /// <summary>
        /// Does nothing when a handler already exists, which is what lets the base reuse one client
        /// across fetches.
        /// </summary>
        public override void InstantiateHttpClientHandler(ICredentials credentials, bool proxyEnabled, bool enableWindowsAuthentication = false, bool includeClientCertificate = false)
        {
            if (winHttpHandler == null)
            {
                // The proxy comes from the system WinINet settings only when proxyEnabled is true.
                // Cookies are ignored and redirects are not followed, so 3xx responses reach the
                // caller. Reading headers and reading the body each time out after 60 seconds. The
                // credentials passed in are used only for the proxy.
                winHttpHandler = new WinHttpHandler
                {
                    WindowsProxyUsePolicy = proxyEnabled ? WindowsProxyUsePolicy.UseWinInetProxy : WindowsProxyUsePolicy.DoNotUseProxy,
                    CookieUsePolicy = CookieUsePolicy.IgnoreCookies,
                    DefaultProxyCredentials = credentials,
                    AutomaticRedirection = false,
                    ReceiveHeadersTimeout = TimeSpan.FromSeconds(60),
                    ReceiveDataTimeout = TimeSpan.FromSeconds(60)
                };

                // Sends the logged-on user's default credentials to servers that ask for Windows
                // authentication.
                if (enableWindowsAuthentication)
                {
                    winHttpHandler.ServerCredentials = CredentialCache.DefaultCredentials;
                }
                // Lets the handler choose a client certificate itself; HTTPFetch asks for this
                // only when the request carries no certificate of its own.
                if (includeClientCertificate)
                {
                    winHttpHandler.ClientCertificateOption = ClientCertificateOption.Automatic;
                }
            }
        }
    }

    /// <summary>
    /// Keys and values for the dictionaries that HTTPFetch builds and returns, plus the error codes
    /// it reports.
    /// </summary>
    public static class HTTPFetchConstants
    {
        public const string Body = "body";
        public const string Headers = "headers";
        public const string ContentType = "Content-Type";
        /// <summary>
        /// Matched against a whole dictionary key in HTTPFetch.AddHeaders: an entry with this key
        /// becomes a Basic Authorization header whose parameter is the entry's value.
        /// </summary>
        public const string BasicAuthorizationHeader = "Authorization: Basic ";
        public const string UserAgent = "User-Agent";
        public const string StatusCode = "statusCode";
        public const string ErrorResponse = "Invalid input";
        public const string ConnectionValue = "Keep-Alive";
        public const string Connection = "Connection";
        public const string BasicLanroraSupportedVersion = "";
        
        public const string ErrorDescription = "errorDescription";
        public const string ErrorCode = "errorCode";
        
        // HTTP Fetch exception codes
        public const int HTTPFetchExceptionCode = 1000;
        public const int HTTPFetchSendFailure = 1001;
        
        // WinHTTP native error codes (from winhttp.h)
        public const int ERROR_WINHTTP_TIMEOUT = 12002;
        public const int ERROR_WINHTTP_INTERNAL_ERROR = 12004;
        public const int ERROR_WINHTTP_INVALID_URL = 12005;
        public const int ERROR_WINHTTP_NAME_NOT_RESOLVED = 12007;
        public const int ERROR_WINHTTP_CANNOT_CONNECT = 12029;
        public const int ERROR_WINHTTP_CONNECTION_ERROR = 12030;
        public const int ERROR_WINHTTP_HEADER_NOT_FOUND = 12150;
        public const int ERROR_WINHTTP_INVALID_SERVER_RESPONSE = 12152;
        public const int ERROR_WINHTTP_SECURE_FAILURE = 12175;
        
        // Common WinHTTP error codes for validation
        public static readonly int[] CommonWinHttpErrorCodes = new int[]
        {
            ERROR_WINHTTP_TIMEOUT,
            ERROR_WINHTTP_INTERNAL_ERROR,
            ERROR_WINHTTP_INVALID_URL,
            ERROR_WINHTTP_NAME_NOT_RESOLVED,
            ERROR_WINHTTP_CANNOT_CONNECT,
            ERROR_WINHTTP_CONNECTION_ERROR,
            ERROR_WINHTTP_HEADER_NOT_FOUND,
            ERROR_WINHTTP_INVALID_SERVER_RESPONSE,
            ERROR_WINHTTP_SECURE_FAILURE
        };
    }

    /// <summary>
    /// Maps HttpResponseHeader values to the header names used on the wire.
    /// </summary>
    public static class HttpResponseHeaderEx
    {
        /// <summary>
        /// Only members whose enum name differs from the wire name need an entry; for all others
        /// ToString already gives the wire name.
        /// </summary>
        private static readonly Dictionary<HttpResponseHeader, string> nonVerbatimHeadersMap = new Dictionary<HttpResponseHeader, string> {
            { HttpResponseHeader.CacheControl, "Cache-Control" },
            { HttpResponseHeader.KeepAlive, "Keep-Alive" },
            { HttpResponseHeader.TransferEncoding, "Transfer-Encoding" },
            { HttpResponseHeader.ContentLength, "Content-Length" },
            { HttpResponseHeader.ContentType, "Content-Type" },
            { HttpResponseHeader.ContentEncoding, "Content-Encoding" },
            { HttpResponseHeader.ContentLocation, "Content-Location" },
            { HttpResponseHeader.ContentLanguage, "Content-Language" },
            { HttpResponseHeader.ContentMd5, "Content-MD5" },
            { HttpResponseHeader.ContentRange, "Content-Range" },
            { HttpResponseHeader.LastModified, "Last-Modified" },
            { HttpResponseHeader.AcceptRanges, "Accept-Ranges" },
            { HttpResponseHeader.ProxyAuthenticate, "Proxy-Authenticate" },
            { HttpResponseHeader.RetryAfter , "Retry-After" },
            { HttpResponseHeader.SetCookie , "Set-Cookie" },
            { HttpResponseHeader.WwwAuthenticate , "WWW-Authenticate" }
        };

        public static string ToHttpString(this HttpResponseHeader header)
        {
            // For example, ContentType gives "Content-Type" from the map, while Server is not in
            // the map and gives "Server" from ToString.
            return nonVerbatimHeadersMap.ContainsKey(header) ? nonVerbatimHeadersMap[header] : header.ToString();
        }
    }
}
