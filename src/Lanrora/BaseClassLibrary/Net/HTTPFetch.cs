/*
 * Runs HTTP requests described by FetchParams and returns the outcome as a dictionary, including
 * any error hit once the request is under way. Fetch picks either the shared client or, for
 * requests that present a client certificate, a client kept per host. It then builds the request
 * headers and body and sends the request. On a 407 it consults ProxyAuthManager, looks up stored
 * proxy credentials, rebuilds the client with them and resends a copy of the request.
 * Configuration, the credential manager, the proxy auth manager and the clients are all static and
 * shared by every caller. Failures are reported with a WinHTTP error code taken from the exception
 * chain, and simpler helpers send plain HttpWebRequests.
 */
using Lanrora.BaseClassLibrary.DeviceProperties;
using Lanrora.BaseClassLibrary.Utility;
using Lanrora.BaseClassLibrary.Utility.CredentialManagement;
using Lanrora.Logger;
using SentryCrashReportingHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.Versioning;
using UtilityDotNet;

namespace Lanrora.BaseClassLibrary.Net
{
	[SupportedOSPlatform("windows")]
    public static class HTTPFetch
    {
        /// <summary>
        /// GetCredentials looks up proxy credentials here; Initialize replaces it together with the
        /// proxy auth manager built over it.
        /// </summary>
        public static ICredentialManager CredentialManager;
        private static ProxyAuthManager _ProxyAuthManager;

        /// <summary>
        /// Shared client for every fetch without a client certificate; its handler keeps the
        /// credentials it was first built with until a proxy retry rebuilds it.
        /// </summary>
        private static FetchHttpClient _FetchHttpClient;
        /// <summary>
        /// One client per host name for fetches with IncludeClientCertificate, created on first use
        /// and removed only by ClearFetchHttpClient.
        /// </summary>
        private static Dictionary<string, FetchHttpClient> fetchWithCertHttpClients = new Dictionary<string, FetchHttpClient>();

        /// <summary>
        /// When true, Windows credentials are sent to servers, the Encode entry is honoured and the
        /// body may be returned as text.
        /// </summary>
        private static bool IsUnifiedAuthenticationEnabled = false;
        private static bool ProxyEnabled = false;
        /// <summary>
        /// Empty until SetConfiguration runs, unless BuildUserAgentInfo fills it from the assembly
        /// version first and keeps that value.
        /// </summary>
        private static string Version = "";
        /// <summary>
        /// Requests to these hosts are cancelled after HTTPRequestTimeout; each is compared with
        /// the request host ignoring case.
        /// </summary>
        public static List<string> ExternalAccessHosts = new List<string>()
            {
                "discovery-one.example",
                "discovery-one-staging.example",
                "discovery-two.example",
                "discovery-two-staging.example"
            };
        /// <summary>
        /// Applies only to ExternalAccessHosts; other requests rely on the handler's 60-second
        /// receive timeouts and HttpClient's own default timeout.
        /// </summary>
        public static TimeSpan HTTPRequestTimeout = TimeSpan.FromSeconds(10);

        // Default constructor logic
        static HTTPFetch()
        {
            // Defaults that let Fetch work without Initialize; Initialize replaces all three.
            CredentialManager = new CredentialManager();

            _FetchHttpClient = new FetchHttpClient();
            _ProxyAuthManager = new ProxyAuthManager(CredentialManager);
        }

        /// <summary>
        /// Replaces the shared client but leaves the per-host certificate clients as they are.
        /// </summary>
        public static void Initialize(ICredentialManager credentialManager, FetchHttpClient fetchHttpClient)
        {
            CredentialManager = credentialManager;
            _ProxyAuthManager = new ProxyAuthManager(CredentialManager);
            _FetchHttpClient = fetchHttpClient;    
        }

        public static void SetAuthProxyState(ProxyAuthState authState)
        {
            _ProxyAuthManager.SetProxyAuthState(authState);
        }

        /// <summary>
        /// ProxyEnabled and the Windows authentication flag reach a handler only when it is next
        /// built, so a client that already exists keeps its old settings.
        /// </summary>
        public static void SetConfiguration(string version, bool isUnifiedAuthenticationEnabled, bool proxyEnabled)
        {
            Version = version;  
            IsUnifiedAuthenticationEnabled = isUnifiedAuthenticationEnabled;
            ProxyEnabled = proxyEnabled;      
        }

        /// <summary>
        /// Finds the system proxy host for hostURL and returns the first stored credential for that
        /// host, or null when the manager returns no array.
        /// </summary>
        public static System.Net.NetworkCredential GetCredentials(Uri hostURL)
        {
            System.Net.IWebProxy proxy = WebRequest.GetSystemWebProxy();
            string proxyURL = proxy?.GetProxy(hostURL)?.Host;

            System.Net.NetworkCredential[] credentials = CredentialManager.Find(proxyURL);
            if (credentials == null)
            {
                return null;
            }
            System.Net.NetworkCredential credential = credentials.FirstOrDefault();
            return credential;
        }

        /// <summary>
        /// Flattens response and content headers into one map that keeps only the first value of
        /// each name, so a multi-valued header such as Set-Cookie keeps just its first value.
        /// </summary>
        public static Dictionary<string, string> ParseResponseHeaders(HttpResponseMessage responseMessage)
        {
            Dictionary<string, string> headerDictionary = new Dictionary<string, string>();
            try
            {               
                foreach (KeyValuePair<string, IEnumerable<string>> value in responseMessage.Headers)
                {
                    // Add throws on a name that is already present; the catch below then returns
                    // the entries gathered so far.
                    headerDictionary.Add(value.Key, value.Value.FirstOrDefault());
                }
                // Headers such as Content-Type and Content-Length live on the content, not on
                // responseMessage.Headers, so they are read from there.
                foreach (KeyValuePair<string, IEnumerable<string>> value in responseMessage.Content.Headers)
                {
                    headerDictionary.Add(value.Key, value.Value.FirstOrDefault());
                }
            }
            catch (Exception e)
            {
                Tracer.BaseClassLibrary.Trace("Exception in parsing response into dictionary{0}", e.Message);
            }
            return headerDictionary;
        }

        /// <summary>
        /// Rewrites the device-id cookie in the outgoing Cookie entry to the URL-encoded name of
        /// this device. For example, writing the id name as &lt;id&gt;, "a=1; &lt;id&gt;=old; b=2"
        /// becomes "a=1;&lt;id&gt;=&lt;device name&gt;; b=2". The matched piece loses its leading
        /// space, and only the first match is replaced. Dictionaries without a Cookie entry, or
        /// whose value lacks the id, are left alone.
        /// </summary>
        public static void ModifyCtxsDeviceIdCookieValue(Dictionary<string, string> headerDictionary)
        {
            if (headerDictionary.ContainsKey("Cookie"))
            {
                string cookieValue = headerDictionary["Cookie"];

                // This check is case-sensitive, while the per-cookie match below ignores case.
                if (cookieValue.Contains(HttpConstant.CtxsDeviceId))
                {
                    string[] cookies = cookieValue.Split(';');
                    for (int i = 0; i < cookies.Length; i++)
                    {
                        // This is a prefix match, so a cookie whose name only begins with the id
                        // is rewritten too.
                        if (cookies[i].Trim().StartsWith(HttpConstant.CtxsDeviceId, StringComparison.OrdinalIgnoreCase))
                        {
                            cookies[i] = HttpConstant.CtxsDeviceId + "=" + DeviceHelper.GetURLEncodedDeviceName();
                            cookieValue = string.Join(";", cookies);
                            headerDictionary["Cookie"] = cookieValue;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the caller's headers onto the request, then adds User-Agent and a default
        /// Connection header. Content-Type is skipped here because it belongs to the content, which
        /// Fetch sets from the same dictionary.
        /// </summary>
        public static void AddHeaders(Dictionary<string, string> packedHeaders, ref HttpRequestHeaders requestHeaders)
        {
            if (requestHeaders == null)
            {
                return;
            }
            if (packedHeaders != null)
            {
                foreach (KeyValuePair<string, string> entry in packedHeaders)
                {
                    try
                    {
                        if (!string.Equals(entry.Key, HTTPFetchConstants.ContentType))
                        {
                            // The key must equal the whole constant, trailing space included; the
                            // entry's value becomes the Basic credentials parameter.
                            if (string.Equals(entry.Key, HTTPFetchConstants.BasicAuthorizationHeader))
                            {                               
                                requestHeaders.Authorization = new AuthenticationHeaderValue("Basic", entry.Value);
                            }
                            else
                            {
                                // Add validates the value; a FormatException drops just this
                                // header and the loop goes on.
                                requestHeaders.Add(entry.Key, entry.Value.ToString());
                            }
                        }
                    }
                    catch (FormatException)
                    {
                        Tracer.BaseClassLibrary.Error("HTTPFetch.AddHeaders - Dropping header {0}, its value does not parse", entry.Key);
                    }
                }
            }
            string userAgentValue = BuildUserAgentInfo();
            // Added after the caller's headers, so a User-Agent sent by the caller is kept
            // alongside this value.
            requestHeaders.Add(HTTPFetchConstants.UserAgent, userAgentValue);

            // A Connection value supplied by the caller takes precedence over the Keep-Alive
            // default.
            if (!(requestHeaders.Contains(HTTPFetchConstants.Connection)))
            {
                requestHeaders.Add(HTTPFetchConstants.Connection, HTTPFetchConstants.ConnectionValue);
            }
        }

        /// <summary>
        /// Requests with IncludeClientCertificate use the per-host client, which is created on
        /// first use; all other requests share _FetchHttpClient.
        /// </summary>
        public static async Task<Dictionary<string, object>> Fetch(FetchParams fetchParams)
        {
            if (fetchParams.IncludeClientCertificate)
            {
                // A malformed URL throws here, before the inner Fetch can turn errors into a
                // result dictionary.
                string hostname = new Uri(fetchParams.Url).Host;
                FetchHttpClient client = fetchWithCertHttpClients.ContainsKey(hostname) ?
                    fetchWithCertHttpClients[hostname] : (fetchWithCertHttpClients[hostname] = new FetchHttpClient());
                return await Fetch(fetchParams, client);
            }

            return await Fetch(fetchParams, _FetchHttpClient);
        }
        
        /// <summary>
        /// Used by unit tests to mock _FetchHttpClient
        /// </summary>
        /// <param name="fetchParams"></param>
        /// <param name="httpClient"></param>
        /// <returns></returns>
        internal static async Task<Dictionary<string, object>> Fetch(FetchParams fetchParams, FetchHttpClientBase httpClient)
        {
            string bodyData = string.Empty;
            HttpResponseMessage Response = null;

            // A missing URL or method is thrown to the caller rather than returned as an error
            // dictionary, because this check sits before the try.
            if (string.IsNullOrWhiteSpace(fetchParams.Url) ||
                string.IsNullOrWhiteSpace(fetchParams.Method))
            {
                Tracer.BaseClassLibrary.Error("HTTPFetch.Fetch - Raising exception due to missing parameter(s)");
                Tracer.BaseClassLibrary.AOLogUserActivityError("HTTPFetch.Fetch - Raising exception due to missing parameter(s)");
                throw new Exception(HTTPFetchConstants.ErrorResponse);
            }

            // Parsed before the try, so a malformed URL also throws to the caller.
            Uri hostUri = new Uri(fetchParams.Url);
            // The first attempt uses the process's default network credentials for the proxy; if
            // the client already exists, this call leaves its handler unchanged.
            InstantiateHttpClient(httpClient, CredentialCache.DefaultNetworkCredentials, fetchParams);
            // GET is only the initial method; the requested method is set inside the try, so an
            // invalid method string produces an error dictionary.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, fetchParams.Url);
            int statusCode = 0;
            Dictionary<string, string> responseHeaderDictionary = null;
            var requestHeaders = requestMessage.Headers;

            var encode = true;
            // Encode is a control entry, not a real header. A value of "False" asks for the body
            // as text instead of Base64, and the entry is removed from the caller's dictionary so
            // it is never sent. It is honoured only when unified authentication is on.
            if (IsUnifiedAuthenticationEnabled && fetchParams.Headers.ContainsKey("Encode"))
            {
                if (fetchParams.Headers["Encode"].ToString() == "False")
                {
                    encode = false;
                }
                fetchParams.Headers.Remove("Encode");
            }

            ModifyCtxsDeviceIdCookieValue(fetchParams.Headers);

            // Runs after the cookie rewrite and the Encode removal, so both changes reach the
            // request.
            AddHeaders(fetchParams.Headers, ref requestHeaders);

            try
            {
                requestMessage.Method = new HttpMethod(fetchParams.Method);

                // Only POST and PUT carry a body, and only when the body is non-blank and a
                // Content-Type entry is present; otherwise the request is sent without content.
                if ((requestMessage.Method == HttpMethod.Post) || (requestMessage.Method == HttpMethod.Put))
                {
                    if (!string.IsNullOrWhiteSpace(fetchParams.Body))
                    {
                        if (fetchParams.Headers.TryGetValue(HTTPFetchConstants.ContentType, out string mediaTypeValue))
                        {
                            if (!string.IsNullOrWhiteSpace(fetchParams.Body))
                            {
                                MediaTypeHeaderValue.TryParse(mediaTypeValue, out MediaTypeHeaderValue mediaType);

                                // A charset in the Content-Type picks the encoding; without one,
                                // null is passed and StringContent falls back to UTF-8.
                                var encoding = (mediaType.CharSet != null) ? System.Text.Encoding.GetEncoding(mediaType.CharSet) : null;

                                requestMessage.Content = new StringContent(fetchParams.Body, encoding, mediaType.MediaType);
                            }
                        }
                    }
                }

                try
                {
                    // Throws for a 407 through FetchHttpClientBase.SendAsync; every other status
                    // arrives as a response.
                    Response = await SendWithTimeoutAsync(httpClient, requestMessage, hostUri);
                }
                catch (Exception ex)
                {
                    // Only the 407 path retries; any other failure is rethrown to the outer catch
                    // and reported as an error dictionary.
                    if (IsExceptionProxyAuthRequired(ex))
                    {
                        Tracer.BaseClassLibrary.Trace("Retry Logic in case of Proxy Authentication Failure");
                        Tracer.BaseClassLibrary.AOLogUserActivityError("Proxy Authentication Failed, Retrying...");
                        

                        // Retry Logic - Only if Proxy Auth is mentioned in response headers
                        if (await _ProxyAuthManager.IsProxyAuthPromptRequired())
                        {
                            try
                            {
                                var credentials = GetCredentials(hostUri);
                                
                                // Without a stored user name and password, the original 407 is
                                // rethrown into the catch below, which may prompt for credentials.
                                if ((string.IsNullOrWhiteSpace(credentials?.UserName)) || (string.IsNullOrWhiteSpace(credentials?.Password)))
                                {
                                    throw ex;
                                }

                                // Cleanup must come first because InstantiateHttpClient keeps an
                                // existing handler and would otherwise ignore the new credentials.
                                httpClient.CleanUpHttpClient();
                                InstantiateHttpClient(httpClient, credentials, fetchParams);
                                // An HttpRequestMessage that has been sent cannot be sent again,
                                // so each retry sends a copy.
                                HttpRequestMessage requestMessageClone = CloneRequestMessage(requestMessage);

                                Response = await SendWithTimeoutAsync(httpClient, requestMessageClone, hostUri);
                                // Marks the proxy as unlocked once a retry with stored credentials
                                // gets any response.
                                _ProxyAuthManager.SetProxyAuthState(ProxyAuthState.Unlocked);
                            }
                            catch (Exception proxyEx)
                            {
                                // Another 407 asks ProxyAuthManager for credentials for the proxy
                                // host. If that ends in Cancelled, the error goes to the outer
                                // catch; otherwise control falls through to the final retry. Other
                                // errors from this retry are not rethrown and also fall through.
                                if (IsExceptionProxyAuthRequired(proxyEx))
                                {
                                    string proxyURL = WebRequest.GetSystemWebProxy().GetProxy(hostUri).Host;
                                    _ProxyAuthManager.ProxyAuthenticationRequest(proxyURL);
                                    // Reads the state kept on the ProxyAuthManager type, not on
                                    // the _ProxyAuthManager instance.
                                    if (ProxyAuthManager.proxyAuthState == ProxyAuthState.Cancelled)
                                    {
                                        throw proxyEx;
                                    }
                                }
                            }
                        }

                        // This part of the code can be called only if all scenario are valid and retry execution with available proxy credentials.
                        // It runs only when the retry above gave no response.
                        if (Response == null)
                        {
                            // Final attempt with whatever credentials are now stored, which may
                            // include ones just entered at the prompt. A failure here goes to the
                            // outer catch.
                            httpClient.CleanUpHttpClient();
                            InstantiateHttpClient(httpClient, GetCredentials(hostUri), fetchParams);
                            HttpRequestMessage finalRequestMessageClone = CloneRequestMessage(requestMessage);

                            Response = await SendWithTimeoutAsync(httpClient, finalRequestMessageClone, hostUri);
                        }
                    }
                    else
                    {
                        throw ex;
                    }    
                }

               
                
                // Without an Id the body is returned as text. With an Id it is returned as Base64
                // of the raw bytes, unless unified authentication is on and the Encode entry said
                // "False".
                switch (string.IsNullOrWhiteSpace(fetchParams.Id))
                {
                    case (true):
                        bodyData = await Response.Content.ReadAsStringAsync();
                        break;
                    case (false):
                        if (IsUnifiedAuthenticationEnabled && !encode)
                        {
                            bodyData = await Response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            bodyData = Convert.ToBase64String(await Response.Content.ReadAsByteArrayAsync());
                        }
                        break;
                }
                // Every status except 407 reaches here and is returned as is, including error and
                // redirect statuses.
                statusCode = (int)Response.StatusCode;
                responseHeaderDictionary = ParseResponseHeaders(Response);

            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Error("HTTPFetch.Fetch - Exception with message {0}", ex.Message);
                Tracer.BaseClassLibrary.Error("HTTPFetch.Fetch - Exception with InnerException {0}", ex?.InnerException);                
                Tracer.BaseClassLibrary.AOLogUserActivityError("Error during fetching");
                SentryCrashReporting.AddBreadCrumb($"HTTP Fetch Exception - {ex.Message} Inner" +
                    $"exception - {ex?.InnerException}", "SelfService", SentryCrashReporting.BreadcrumbLevel.Error);

                // Extract native error code from exception chain
                int errorCode = GetWinHttpNativeErrorCode(ex);
                
                Tracer.BaseClassLibrary.Error("HTTPFetch.Fetch - Extracted native error code {0}", errorCode);
                
                // Error results carry only errorCode and errorDescription and have no statusCode,
                // so callers can tell the two kinds apart by key.
                return new Dictionary<string, object>
                {
                    { HTTPFetchConstants.ErrorCode, errorCode },
                    { HTTPFetchConstants.ErrorDescription, ex.Message }
                };
            }

            Tracer.BaseClassLibrary.Trace("Response Code is {0} for url {1} with Id {2}", statusCode.ToString(),
                UrlHandler.GetUrlForLogs(fetchParams.Url), fetchParams.Id);

            Tracer.BaseClassLibrary.AOLogUserActivityInfo($"Response Code is {statusCode} for url " +
                $"{UrlHandler.GetUrlForLogs(fetchParams.Url)} with Id {fetchParams.Id}");
            
            // A success result always has these three keys; headers may be partial if parsing
            // stopped at a repeated name.
            return new Dictionary<string, object>
            {
                { HTTPFetchConstants.StatusCode, statusCode },
                { HTTPFetchConstants.Body, bodyData },
                { HTTPFetchConstants.Headers, responseHeaderDictionary }
            };
        }

        /// <summary>
        /// Builds the client with these credentials and the request's client certificate, on the
        /// first attempt and on each proxy retry alike.
        /// </summary>
        private static void InstantiateHttpClient(FetchHttpClientBase httpClient, ICredentials credentials, FetchParams fetchParams)
        {
            // The handler picks a certificate itself only when one is requested but none is given;
            // a given certificate is added to the handler instead, so the two ways never mix.
            httpClient.InstantiateHttpClient(credentials, ProxyEnabled, IsUnifiedAuthenticationEnabled, fetchParams.IncludeClientCertificate && fetchParams.ClientCertificate == null);
            if (fetchParams.IncludeClientCertificate && fetchParams.ClientCertificate != null)
            {
                httpClient.SetClientCertificate(fetchParams.ClientCertificate);
            }
        }

        /// <summary>
        /// Sends the request, cancelled after HTTPRequestTimeout when the host is one of
        /// ExternalAccessHosts; the first attempt and both proxy retries send through here.
        /// </summary>
        private static async Task<HttpResponseMessage> SendWithTimeoutAsync(FetchHttpClientBase httpClient, HttpRequestMessage requestMessage, Uri hostUri)
        {
            if (ExternalAccessHosts.Any(host => host.Equals(hostUri.Host, StringComparison.OrdinalIgnoreCase)))
            {
                // The token source lives until the send completes; a cancellation arrives as an
                // exception that Fetch does not treat as a proxy failure, so it becomes an error
                // result.
                using (var tokenSource = new CancellationTokenSource(HTTPRequestTimeout))
                {
                    return await httpClient.SendAsync(requestMessage, tokenSource.Token);
                }
            }
            return await httpClient.SendAsync(requestMessage);
        }

        private static HttpRequestMessage CloneRequestMessage(HttpRequestMessage requestMessage)
        {
            // Content is the same object, not a copy. Headers are copied without validation
            // because they were already validated when first added. Content headers travel with
            // the shared content.
            HttpRequestMessage cloned = new HttpRequestMessage(requestMessage.Method, requestMessage.RequestUri)
            {
                Content = requestMessage.Content,
                Version = requestMessage.Version,
            };

            foreach (KeyValuePair<string, object> prop in requestMessage.Properties)
            {
                cloned.Properties.Add(prop);
            }

            foreach (KeyValuePair<string, IEnumerable<string>> header in requestMessage.Headers)
            {
                cloned.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return cloned;
        }

        /// <summary>
        /// Returns the body of a 200 response, or an empty string for any other status or any
        /// error, including a URL that does not produce an HttpWebRequest.
        /// </summary>
        public static string SendSimpleRequest(string url)
        {
            string response = string.Empty;
            try
            {
                response = SendSimpleRequest((HttpWebRequest)WebRequest.Create(url));
            }
            catch (Exception e)
            {
                Tracer.BaseClassLibrary.Error("Error fetching response for {0} + {1}", url, e.Message);
            }
            return response;
        }

        /// <summary>
        /// GetResponse throws WebException for error statuses, so those land in the catch; a
        /// non-200 success status returns an empty string without reading the body.
        /// </summary>
        public static string SendSimpleRequest(HttpWebRequest webRequest)
        {
            string response = string.Empty;
            try
            {
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(responseStream))
                            {
                                response = reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.BaseClassLibrary.Error("Error fetching response for {0} + {1}", webRequest.RequestUri, e.Message);
            }
            return response;
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it to release the response. Returns
        /// null for non-200 statuses, whose response is disposed here, or errors.
        /// </summary>
        public static Stream SendSimpleRequestWithStreamResponse(HttpWebRequest webRequest)
        {
            try
            {
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();

                if (webResponse.StatusCode == HttpStatusCode.OK)
                {
                    return webResponse.GetResponseStream();
                }
                webResponse.Dispose();
            }
            catch (Exception e)
            {
                Tracer.BaseClassLibrary.Error("Error fetching response for {0} + {1}", webRequest.RequestUri, e.Message);
            }

            return null;
        }

        /// <summary>
        /// Only the exception itself is checked, not its inner exceptions;
        /// FetchHttpClientBase.SendAsync produces exactly this shape for 407 responses.
        /// </summary>
        public static bool IsExceptionProxyAuthRequired(Exception ex)
        {
            if (ex is HttpRequestException httpEx)
            {
                return httpEx.StatusCode.GetValueOrDefault() == HttpStatusCode.ProxyAuthenticationRequired;
            }

            return false;
        }

        /// <summary>
        /// Extracts native Windows error code from exception chain.
        /// Checks HttpRequestException for known WinHTTP error codes first,
        /// then WinHTTP errors, then returns default error code.
        /// </summary>
        private static int GetWinHttpNativeErrorCode(Exception ex)
        {
            Exception currentException = ex;
            
            while (currentException != null)
            {
                // Priority 1: HttpRequestException - extract WinHTTP error code via HResult
                if (currentException is HttpRequestException httpEx)
                {
                    // The low 16 bits of HResult hold the code. For example, an HResult of
                    // 0x80072EE2 leaves 0x2EE2, which is 12002, ERROR_WINHTTP_TIMEOUT. Codes not
                    // in the list fall through to the next check.
                    int winHttpErrorCode = httpEx.HResult & 0xFFFF;
                    if (Array.Exists(HTTPFetchConstants.CommonWinHttpErrorCodes, c => c == winHttpErrorCode))
                    {
                        Tracer.BaseClassLibrary.Error("GetWinHttpNativeErrorCode - Identified WinHTTP error code: {0}", winHttpErrorCode);
                        return winHttpErrorCode;
                    }                   
                }
                
                // Priority 2: WinHttpException - error code taken from HResult
                if (currentException.GetType().Name == "WinHttpException")
                {
                    int errorCode = currentException.HResult & 0xFFFF;
                    Tracer.BaseClassLibrary.Error("GetWinHttpNativeErrorCode - Identified WinHttpException error code: {0}", errorCode);
                    return errorCode;
                }
                
                currentException = currentException.InnerException;
            }
            
            // Default: unknown error (not a WinHTTP error)
            return HTTPFetchConstants.HTTPFetchExceptionCode;
        }

        /// <summary>
        /// An empty url cleans up and removes every per-host certificate client; otherwise only the
        /// client for that URL's host is cleaned up and removed. The shared client is never
        /// touched.
        /// </summary>
        public static void ClearFetchHttpClient(string url = "")
        {
            if (url == "")
            {
                foreach (var client in fetchWithCertHttpClients)
                {
                    client.Value.CleanUpHttpClient();
                }
                fetchWithCertHttpClients.Clear();
            }
            else
            {
                string hostname = new Uri(url).Host;
                if (fetchWithCertHttpClients.ContainsKey(hostname))
                {
                    fetchWithCertHttpClients[hostname].CleanUpHttpClient();
                    fetchWithCertHttpClients.Remove(hostname);
                }
            }
        }
        private static string BuildUserAgentInfo()
        {
            CWAHelper cWAHelper = new CWAHelper();
            if (string.IsNullOrEmpty(Version))
            {
                try
                {
                    string executingAssemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
                    if (!string.IsNullOrEmpty(executingAssemblyVersion))
                    {
                        // Cached in Version, so later calls skip the reflection; any failure
                        // leaves the version part empty.
                        Version = executingAssemblyVersion;
                    }
                }
                catch (Exception)
                {
                }
            }
            string versionPart = string.IsNullOrEmpty(Version) ? "" : $"/{Version}";
            return $"ObrotroReceiver{versionPart} {cWAHelper.GetDetailedWin32OSVersionForUserAgent()} SelfService{versionPart} (Release) X1Class CWACapable";
        }
    }
}
