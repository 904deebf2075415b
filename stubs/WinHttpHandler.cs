// Stand-in for System.Net.Http.WinHttpHandler, compiled only when not building on Windows.
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Http
{
    /// <summary>
    /// How the handler finds a proxy.
    /// </summary>
    public enum WindowsProxyUsePolicy
    {
        DoNotUseProxy,
        UseWinInetProxy
    }

    /// <summary>
    /// How the handler treats cookies.
    /// </summary>
    public enum CookieUsePolicy
    {
        IgnoreCookies
    }

    /// <summary>
    /// Message handler with WinHttpHandler's settings, backed by an HttpClientHandler built on
    /// the first request. Settings changed after that request have no effect.
    /// </summary>
    public class WinHttpHandler : HttpMessageHandler
    {
        private readonly object sync = new object();
        private HttpMessageInvoker inner;

        public WindowsProxyUsePolicy WindowsProxyUsePolicy { get; set; }
        public CookieUsePolicy CookieUsePolicy { get; set; }
        public ICredentials DefaultProxyCredentials { get; set; }
        public bool AutomaticRedirection { get; set; } = true;
        public TimeSpan ReceiveHeadersTimeout { get; set; } = Timeout.InfiniteTimeSpan;
        /// <summary>
        /// Stored only; the body is read without a time limit.
        /// </summary>
        public TimeSpan ReceiveDataTimeout { get; set; } = Timeout.InfiniteTimeSpan;
        public ICredentials ServerCredentials { get; set; }
        public ClientCertificateOption ClientCertificateOption { get; set; } = ClientCertificateOption.Manual;
        public X509Certificate2Collection ClientCertificates { get; } = new X509Certificate2Collection();
        public Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool> ServerCertificateValidationCallback { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpMessageInvoker invoker = GetInner();
            // The inner handler completes once the headers are in, so this bounds only that wait.
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeout.CancelAfter(ReceiveHeadersTimeout);
                return await invoker.SendAsync(request, timeout.Token);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (sync)
                {
                    inner?.Dispose();
                    inner = null;
                }
            }
            base.Dispose(disposing);
        }

        private HttpMessageInvoker GetInner()
        {
            lock (sync)
            {
                if (inner == null)
                {
                    inner = new HttpMessageInvoker(Build(), true);
                }
                return inner;
            }
        }

        private HttpClientHandler Build()
        {
            HttpClientHandler handler = new HttpClientHandler();
            handler.UseProxy = WindowsProxyUsePolicy == WindowsProxyUsePolicy.UseWinInetProxy;
            if (handler.UseProxy)
            {
                handler.DefaultProxyCredentials = DefaultProxyCredentials;
            }
            handler.UseCookies = CookieUsePolicy != CookieUsePolicy.IgnoreCookies;
            handler.AllowAutoRedirect = AutomaticRedirection;
            handler.Credentials = ServerCredentials;
            handler.ClientCertificateOptions = ClientCertificateOption;
            if (ClientCertificateOption == ClientCertificateOption.Manual)
            {
                handler.ClientCertificates.AddRange(ClientCertificates);
            }
            if (ServerCertificateValidationCallback != null)
            {
                handler.ServerCertificateCustomValidationCallback = ServerCertificateValidationCallback;
            }
            return handler;
        }
    }
}
