/*
 * Wraps an HttpWebRequest behind IHttpWebRequest so that code written against the interface drives
 * a real request. Every member forwards directly to the wrapped request, and the response comes
 * back wrapped the same way in LiveHttpWebResponse. Instances are created only through Wrap, which
 * returns null for a null request instead of building a wrapper around nothing.
 */
using System;
using System.IO;
using System.Net;

namespace Lanrora.BaseClassLibrary.Net
{
    /// <summary>
    /// This class is a wrapper for a real HttpWebRequest.
    /// </summary>
    public class LiveHttpWebRequest : IHttpWebRequest
    {
        /// <summary>
        /// Never null, because the constructor is private and Wrap only calls it with a non-null
        /// request.
        /// </summary>
        private readonly HttpWebRequest request;

        private LiveHttpWebRequest(HttpWebRequest request)
        {
            this.request = request;
        }

        /// <summary>
        /// A null request gives a null wrapper, so callers must check the result.
        /// </summary>
        public static LiveHttpWebRequest Wrap(HttpWebRequest request)
        {
            return request != null ? new LiveHttpWebRequest(request) : null;
        }

        #region IHttpWebRequest Members

        public string Method
        {
            get
            {
                return request.Method;
            }
            set
            {
                request.Method = value;
            }
        }

        public bool AllowAutoRedirect
        {
            get
            {
                return request.AllowAutoRedirect;
            }
            set
            {
                request.AllowAutoRedirect = value;
            }
        }

        public ICredentials Credentials
        {
            get
            {
                return request.Credentials;
            }
            set
            {
                request.Credentials = value;
            }
        }

        public string Accept
        {
            get
            {
                return request.Accept;
            }
            set
            {
                request.Accept = value;
            }
        }

        public bool PreAuthenticate
        {
            get
            {
                return request.PreAuthenticate;
            }
            set
            {
                request.PreAuthenticate = value;
            }
        }

        /// <summary>
        /// Forwarded as is; HttpWebRequest counts this value in milliseconds.
        /// </summary>
        public int Timeout
        {
            get
            {
                return request.Timeout;
            }
            set
            {
                request.Timeout = value;
            }
        }

        public DecompressionMethods AutomaticDecompression
        {
            get
            {
                return request.AutomaticDecompression;
            }
            set
            {
                request.AutomaticDecompression = value;
            }
        }

        public string ContentType
        {
            get
            {
                return request.ContentType;
            }
            set
            {
                request.ContentType = value;
            }
        }

        /// <summary>
        /// GetResponse throws WebException for error statuses, and that exception passes to the
        /// caller. A response that is not an HttpWebResponse becomes null through the as cast, and
        /// Wrap then returns null.
        /// </summary>
        public IHttpWebResponse GetHttpResponse()
        {
            return LiveHttpWebResponse.Wrap(request.GetResponse() as HttpWebResponse);
        }

        /// <summary>
        /// As with any HttpWebRequest, the body must be written to this stream before
        /// GetHttpResponse is called.
        /// </summary>
        public Stream GetRequestStream()
        {
            return request.GetRequestStream();
        }

        public Uri RequestUri
        {
            get
            {
                return request.RequestUri;
            }
        }

        /// <summary>
        /// Returns the live collection, so changes made through it change the request.
        /// </summary>
        public WebHeaderCollection Headers
        {
            get
            {
                return request.Headers;
            }
        }

        public string UserAgent
        {
            get
            {
                return request.UserAgent;
            }
            set
            {
                request.UserAgent = value;
            }
        }
        #endregion
    }
}
