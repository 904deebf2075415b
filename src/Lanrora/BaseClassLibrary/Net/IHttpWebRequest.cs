/*
 * Exposes the HttpWebRequest members that callers set or read, under the same names, plus
 * GetHttpResponse.
 */
using System;
using System.IO;
using System.Net;

namespace Lanrora.BaseClassLibrary.Net
{
    /// <summary>
    /// An HttpWebRequest that callers can substitute; LiveHttpWebRequest wraps the real one.
    /// </summary>
    public interface IHttpWebRequest
    {
        string Method { get; set; }
        bool AllowAutoRedirect { get; set; }
        ICredentials Credentials { get; set; }
        string Accept { get; set; }
        bool PreAuthenticate { get; set; }
        int Timeout { get; set; }
        DecompressionMethods AutomaticDecompression { get; set; }
        string ContentType { get; set; }
        /// <summary>
        /// The wrapped return type lets a substitute request hand back a substitute response
        /// without going to the network.
        /// </summary>
        IHttpWebResponse GetHttpResponse();
        Stream GetRequestStream();
        Uri RequestUri { get; }
        WebHeaderCollection Headers { get; }
        string UserAgent { get; set; }
    }
}
