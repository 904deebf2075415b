/*
 * Runs HTTPFetch, HttpCertFetch and the web request wrappers against local servers: TestServer, an
 * HttpListener on a loopback port that records each request and answers hello with a status chosen
 * per request, and a raw TLS listener with a self-signed certificate. Proxy tests make that server
 * the default proxy and give HTTPFetch a FakeCredentialManager, so stored, typed and saved
 * credentials can be checked after a 407. HTTPFetch keeps its configuration, client and proxy auth
 * state statically, and Dispose puts each back after every test.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Lanrora.BaseClassLibrary.DeviceProperties;
using Lanrora.BaseClassLibrary.Net;
using Lanrora.BaseClassLibrary.Utility;
using Lanrora.BaseClassLibrary.Utility.CredentialManagement;
using Xunit;

namespace Lanrora.Tests
{
    public sealed class HttpFetchTests : IDisposable
    {
        /// <summary>
        /// Bounds every awaited fetch and server shutdown, so a hang fails the test instead of
        /// stalling the run.
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Saved at construction so Dispose can undo the proxy tests' change to the process-wide
        /// default.
        /// </summary>
        private readonly IWebProxy systemProxy = HttpClient.DefaultProxy;

        public void Dispose()
        {
            HttpClient.DefaultProxy = systemProxy;
            // Empty version and both flags false, the configuration most tests assume.
            HTTPFetch.SetConfiguration("", false, false);
            // A new CredentialManager and FetchHttpClient replace whatever a proxy test installed.
            HTTPFetch.Initialize(new CredentialManager(), new FetchHttpClient());
            // A cancelled prompt leaves the state Cancelled, so it is set back for the next test.
            HTTPFetch.SetAuthProxyState(ProxyAuthState.Unlocked);
        }

        private static Task<Dictionary<string, object>> Fetch(string method, string url, Dictionary<string, string> headers = null, string body = null, string id = null, bool certificate = false)
        {
            // Null headers become an empty dictionary, and the Limit wait turns a hung fetch into
            // a failure.
            return HTTPFetch.Fetch(new FetchParams { Method = method, Url = url, Headers = headers ?? new Dictionary<string, string>(), Body = body, Id = id, IncludeClientCertificate = certificate }).WaitAsync(Limit);
        }

        /// <summary>
        /// Binding port 0 lets the OS pick an unused loopback port, which is then released for the
        /// caller to bind.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task FetchSendsMethodAndHeadersAndReturnsStatusBodyAndHeaders()
        {
            using var server = new TestServer();

            var result = await Fetch("GET", server.Url, new Dictionary<string, string> { { "X-Test", "1" } });

            Assert.Equal(200, result["statusCode"]);
            Assert.Equal("hello", result["body"]);
            Assert.Equal("text/plain", ((Dictionary<string, string>)result["headers"])["Content-Type"]);
            TestServer.Request request = Assert.Single(server.Requests);
            Assert.Equal("GET", request.Method);
            Assert.Equal("1", request.Headers["X-Test"]);
            // HTTPFetch adds its own User-Agent, which is expected to start with a fixed prefix.
            Assert.StartsWith("ObrotroReceiver", request.Headers["User-Agent"]);
        }

        [Fact]
        public async Task PostBodyArrivesWithItsContentType()
        {
            using var server = new TestServer();

            var result = await Fetch("POST", server.Url, new Dictionary<string, string> { { "Content-Type", "application/json; charset=utf-8" } }, "{\"a\":1}");

            Assert.Equal(200, result["statusCode"]);
            TestServer.Request request = Assert.Single(server.Requests);
            Assert.Equal("POST", request.Method);
            Assert.Equal("application/json; charset=utf-8", request.Headers["Content-Type"]);
            Assert.Equal("{\"a\":1}", request.Body);
        }

        [Theory]
        [InlineData(false, "aGVsbG8=", "False")]
        [InlineData(true, "hello", null)]
        public async Task IdGivesBase64BodyUnlessUnifiedAuthenticationTurnedEncodeOff(bool unified, string body, string encodeOnWire)
        {
            using var server = new TestServer();
            // Only the unified authentication flag differs between the two cases.
            HTTPFetch.SetConfiguration("1.0", unified, false);

            // With an id the body comes back Base64 encoded and the Encode header is sent on,
            // unless unified authentication is on, in which case the header is consumed and the
            // body stays plain.
            var result = await Fetch("GET", server.Url, new Dictionary<string, string> { { "Encode", "False" } }, id: "7");

            Assert.Equal(body, result["body"]);
            Assert.Equal(encodeOnWire, Assert.Single(server.Requests).Headers["Encode"]);
        }

        [Theory]
        [InlineData(null, "GET")]
        [InlineData("http://127.0.0.1/", " ")]
        public async Task MissingUrlOrMethodThrows(string url, string method)
        {
            // A null URL and a blank method each fail before any request with a plain Exception
            // whose message is Invalid input.
            var ex = await Assert.ThrowsAsync<Exception>(() => Fetch(method, url));
            Assert.Equal("Invalid input", ex.Message);
        }

        [Fact]
        public async Task RefusedConnectionGivesTheErrorMap()
        {
            // Nothing listens on the released port, so the connection is refused and Fetch returns
            // an error map instead of throwing.
            var result = await Fetch("GET", $"http://127.0.0.1:{FreePort()}/");

            Assert.Equal(1000, result["errorCode"]);
            Assert.False(string.IsNullOrEmpty((string)result["errorDescription"]));
        }

        private static int ProxyRequiringSecret(TestServer.Request request)
        {
            // Answers 200 only when the expected Basic user and password are present; anything
            // else gets 407 with a challenge.
            return request.Headers["Proxy-Authorization"] == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:secret")) ? 200 : 407;
        }

        /// <summary>
        /// Makes the test server the system proxy too, so the proxy host for its URL is 127.0.0.1.
        /// </summary>
        private static FakeCredentialManager UseProxyAndCredentials(TestServer server, string password)
        {
            // Every fetch now goes through the test server as proxy, so its 407 is a proxy
            // challenge.
            HttpClient.DefaultProxy = new WebProxy(server.Url);
            HTTPFetch.SetConfiguration("", false, true);
            // A null password means nothing is stored, so Find returns null.
            var credentials = new FakeCredentialManager { Stored = password == null ? null : new NetworkCredential("user", password) };
            HTTPFetch.Initialize(credentials, new FetchHttpClient());
            return credentials;
        }

        [Fact]
        public async Task ProxyAuthenticationRequiredIsRetriedWithTheStoredCredentials()
        {
            using var server = new TestServer(ProxyRequiringSecret);
            var credentials = UseProxyAndCredentials(server, "secret");

            var result = await Fetch("GET", server.Url);

            Assert.Equal(200, result["statusCode"]);
            Assert.Equal("hello", result["body"]);
            // Find is called with the proxy host as filter.
            Assert.Contains("127.0.0.1", credentials.Filters);
            // The stored credentials worked, so the user was never prompted.
            Assert.Empty(credentials.Prompts);
            // Exactly one request carried the right credentials; any others got 407.
            Assert.Single(server.Requests, r => ProxyRequiringSecret(r) == 200);
        }

        [Fact]
        public async Task ProxyRetryKeepsTheSuppliedClientCertificate()
        {
            using var server = new TestServer(ProxyRequiringSecret);
            UseProxyAndCredentials(server, "secret");
            using ECDsa key = ECDsa.Create();
            using X509Certificate2 certificate = new CertificateRequest("CN=lanrora-client", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            var client = new CertificateRecordingClient();

            // Passes its own client so the certificate held by the handler can be seen at each
            // send.
            var result = await HTTPFetch.Fetch(new FetchParams { Method = "GET", Url = server.Url, IncludeClientCertificate = true, ClientCertificate = certificate }, client).WaitAsync(Limit);

            Assert.Equal(200, result["statusCode"]);
            // One send for the first try and one for the retry after 407, with the same
            // certificate held both times.
            Assert.Equal(new[] { certificate, certificate }, client.Sent);
        }

        /// <summary>
        /// Notes the client certificate that the handler holds at each send.
        /// </summary>
        private sealed class CertificateRecordingClient : FetchHttpClient
        {
            public readonly List<X509Certificate2> Sent = new List<X509Certificate2>();

            public override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
            {
                // Reads the first certificate of the client's winHttpHandler; an empty collection
                // is recorded as null.
                Sent.Add(winHttpHandler.ClientCertificates.Count > 0 ? winHttpHandler.ClientCertificates[0] : null);
                return base.SendAsync(request);
            }
        }

        [Fact]
        public async Task ProxyAuthenticationRequiredWithNothingStoredPromptsAndSavesTheGivenCredentials()
        {
            using var server = new TestServer(ProxyRequiringSecret);
            var credentials = UseProxyAndCredentials(server, null);
            // Typed is what the prompt returns; Find gives null until SaveCredentialsIntoCredMan
            // stores it.
            credentials.Typed = new NetworkCredential("user", "secret");

            var result = await Fetch("GET", server.Url);

            Assert.Equal(200, result["statusCode"]);
            // The typed credentials are saved under the proxy host.
            Assert.Equal(new[] { "127.0.0.1" }, credentials.Saved);
            Assert.Equal(ProxyAuthState.Unlocked, ProxyAuthManager.proxyAuthState);
        }

        [Fact]
        public async Task PersistentProxyAuthenticationRequiredWithCancelledPromptGivesTheErrorMap()
        {
            using var server = new TestServer(ProxyRequiringSecret);
            // The stored password is refused by the server and Typed stays null, so the prompt
            // returns nothing, which ends as Cancelled.
            var credentials = UseProxyAndCredentials(server, "wrong");

            var result = await Fetch("GET", server.Url);

            Assert.True(result.ContainsKey("errorCode"));
            // The prompt is shown once, for the proxy host, before giving up.
            Assert.Equal(new[] { "127.0.0.1" }, credentials.Prompts);
            Assert.Equal(ProxyAuthState.Cancelled, ProxyAuthManager.proxyAuthState);
        }

        [Fact]
        public async Task DeviceIdCookieReachesTheServerAsTheEncodedDeviceName()
        {
            using var server = new TestServer();

            // The CtxsDeviceId cookie given by the caller is replaced by the encoded device name,
            // while the other cookies pass unchanged.
            await Fetch("GET", server.Url, new Dictionary<string, string> { { "Cookie", "a=1; CtxsDeviceId=old; b=2" } });

            string cookie = Assert.Single(server.Requests).Headers["Cookie"];
            Assert.Contains("CtxsDeviceId=" + DeviceHelper.GetURLEncodedDeviceName(), cookie);
            Assert.DoesNotContain("old", cookie);
            Assert.Contains("a=1", cookie);
            Assert.Contains("b=2", cookie);
        }

        [Fact]
        public async Task PerHostCertificateClientsCanBeClearedAndRecreated()
        {
            using var server = new TestServer();

            Assert.Equal(200, (await Fetch("GET", server.Url, certificate: true))["statusCode"]);
            // Clears the client kept for this URL's host, then all clients; the next fetch with a
            // certificate must build a new one and still succeed.
            HTTPFetch.ClearFetchHttpClient(server.Url);
            HTTPFetch.ClearFetchHttpClient();
            Assert.Equal(200, (await Fetch("GET", server.Url, certificate: true))["statusCode"]);
            // Leaves no certificate client behind for later tests.
            HTTPFetch.ClearFetchHttpClient();
        }

        [Fact]
        public void SimpleRequestsAndWrappersReturnTheBodyOfA200()
        {
            using var server = new TestServer();

            Assert.Equal("hello", HTTPFetch.SendSimpleRequest(server.Url));
            using (var reader = new StreamReader(HTTPFetch.SendSimpleRequestWithStreamResponse(Create(server.Url))))
            {
                Assert.Equal("hello", reader.ReadToEnd());
            }
            // Wrap turns the HttpWebRequest into the wrapper type, whose response exposes status,
            // content type and body stream.
            var response = (LiveHttpWebResponse)LiveHttpWebRequest.Wrap(Create(server.Url)).GetHttpResponse();
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("text/plain", response.ContentType);
                Assert.Equal("hello", reader.ReadToEnd());
            }
        }

        [Fact]
        public void SimpleRequestsGiveNothingForANon200()
        {
            using var server = new TestServer(r => 404);

            // A non-200 status gives an empty string from SendSimpleRequest and null from the
            // stream variant, while the wrapper lets WebException through.
            Assert.Equal("", HTTPFetch.SendSimpleRequest(server.Url));
            Assert.Null(HTTPFetch.SendSimpleRequestWithStreamResponse(Create(server.Url)));
            Assert.Throws<WebException>(() => LiveHttpWebRequest.Wrap(Create(server.Url)).GetHttpResponse());
        }

        private static HttpWebRequest Create(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // Five seconds keeps a stuck request from hanging the test.
            request.Timeout = 5000;
            return request;
        }

        [Fact]
        public async Task GetCertificateReturnsTheUntrustedServerCertificate()
        {
            using RSA key = RSA.Create(2048);
            var certificateRequest = new CertificateRequest("CN=lanrora-test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = certificateRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            // Accepts connections until the listener stops; each client gets a TLS handshake with
            // the self-signed certificate, and ContinueWith keeps a failed handshake from throwing
            // out of the loop.
            Task serve = Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await tcp.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        // Stopping the listener makes the accept throw, which ends the loop.
                        return;
                    }
                    using (client)
                    using (var ssl = new SslStream(client.GetStream()))
                    {
                        await ssl.AuthenticateAsServerAsync(certificate).WaitAsync(Limit).ContinueWith(t => t.Exception);
                    }
                }
            });
            try
            {
                string url = $"https://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/";

                // A normal fetch rejects the untrusted certificate and returns an error map.
                Assert.True((await Fetch("GET", url)).ContainsKey("errorCode"));
                // GetCertificate still hands back the server's certificate despite the failed
                // trust check.
                X509Certificate2 fetched = await HttpCertFetch.GetCertificate(url).WaitAsync(Limit);

                Assert.Equal(certificate.Thumbprint, fetched?.Thumbprint);
                // An empty URL gives null rather than an exception.
                Assert.Null(await HttpCertFetch.GetCertificate("").WaitAsync(Limit));
            }
            finally
            {
                tcp.Stop();
                // Waits for the accept loop to end so no task outlives the test.
                await serve.WaitAsync(Limit);
            }
        }

        /// <summary>
        /// Records each filter, prompt and save so tests can check how HTTPFetch used credentials.
        /// </summary>
        private sealed class FakeCredentialManager : ICredentialManager
        {
            public NetworkCredential Stored;
            public NetworkCredential Typed;
            public readonly List<string> Saved = new List<string>();
            public readonly List<string> Filters = new List<string>();
            public readonly List<string> Prompts = new List<string>();

            public NetworkCredential GetCredentialsFromUser(string browsercredentials, string browserHost, string host)
            {
                Prompts.Add(host);
                return Typed;
            }

            public NetworkCredential[] Find(string filter = "")
            {
                Filters.Add(filter);
                // With nothing stored Find returns null, not an empty array.
                return Stored == null ? null : new[] { Stored };
            }

            public bool SaveCredentialsIntoCredMan(string target, string userName, string password)
            {
                Saved.Add(target);
                // Saving also makes these the stored credentials, so a later Find returns them.
                Stored = new NetworkCredential(userName, password);
                return true;
            }
        }

        /// <summary>
        /// HttpListener on a free 127.0.0.1 port answering "hello" as text/plain with the status chosen
        /// from the request (a 407 carries a Basic challenge); records each request.
        /// </summary>
        private sealed class TestServer : IDisposable
        {
            public sealed class Request
            {
                public string Method;
                public NameValueCollection Headers;
                public string Body;
            }

            private readonly HttpListener listener = new HttpListener();
            private readonly Func<Request, int> status;
            private readonly Task loop;
            public readonly List<Request> Requests = new List<Request>();
            /// <summary>
            /// The port is picked when the field is initialized, before the constructor adds it as
            /// the listener prefix.
            /// </summary>
            public readonly string Url = $"http://127.0.0.1:{FreePort()}/";

            public TestServer(Func<Request, int> status = null)
            {
                // Without a status function every request gets 200.
                this.status = status ?? (r => 200);
                listener.Prefixes.Add(Url);
                listener.Start();
                loop = Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        // Stop makes GetContextAsync throw, which ends the loop.
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Headers are copied into a new collection and the body read in full, so the
                    // record stays usable after the response is closed.
                    var request = new Request
                    {
                        Method = context.Request.HttpMethod,
                        Headers = new NameValueCollection(context.Request.Headers),
                        Body = new StreamReader(context.Request.InputStream).ReadToEnd()
                    };
                    // Requests are added from the serve loop's pool thread, so adds take its lock.
                    lock (Requests)
                    {
                        Requests.Add(request);
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes("hello");
                    // The status function sees the recorded request, so a proxy test can answer by
                    // its headers.
                    context.Response.StatusCode = status(request);
                    if (context.Response.StatusCode == 407)
                    {
                        // A 407 comes with a Basic challenge for the client to answer.
                        context.Response.AppendHeader("Proxy-Authenticate", "Basic realm=\"test\"");
                    }
                    context.Response.ContentType = "text/plain";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Stop();
                listener.Close();
                // Waits up to Limit for the serve loop to exit after Stop.
                loop.Wait(Limit);
            }
        }
    }
}
