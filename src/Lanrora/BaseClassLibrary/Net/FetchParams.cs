/*
 * Carries the inputs of one HTTP fetch: method, URL, headers, body, an id, and an optional client
 * certificate with a flag for including it. Headers starts as an empty dictionary, so callers can
 * add entries without creating one.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Lanrora.BaseClassLibrary.Net
{
    public class FetchParams
    {
        public string               Method                    { get; set; }
        public string               Url                       { get; set; }
        public Dictionary<string, string> Headers             { get; set; } = new Dictionary<string, string>();
        public string               Body                      { get; set; }
        public string               Id                        { get; set; }
        public bool                 IncludeClientCertificate  { get; set; }
        public X509Certificate2     ClientCertificate         { get; set; }
    }
}
