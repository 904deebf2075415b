/*
 * Wraps an HttpWebResponse behind IHttpWebResponse and forwards every member to it; Wrap maps null
 * to null, and both Close and Dispose release the wrapped response.
 */
using System;
using System.IO;
using System.Net;

namespace Lanrora.BaseClassLibrary.Net
{
    /// <summary>
    /// This class is a wrapper for a real HttpWebResponse.
    /// </summary>
    public class LiveHttpWebResponse : IHttpWebResponse, IDisposable
    {
        /// <summary>
        /// Never null, because only Wrap constructs instances and it checks for null first.
        /// </summary>
        private readonly HttpWebResponse response;

        private LiveHttpWebResponse(HttpWebResponse response)
        {
            this.response = response;
        }

        public static LiveHttpWebResponse Wrap(HttpWebResponse response)
        {
            return response != null ? new LiveHttpWebResponse(response) : null;
        }

        #region IHttpWebResponse Members

        /// <summary>
        /// The stream belongs to the response, so closing or disposing this wrapper ends it.
        /// </summary>
        public Stream GetResponseStream()
        {
            return response.GetResponseStream();
        }

        public void Close()
        {
            response.Close();
        }

        public string ContentType
        {
            get
            {
                return response.ContentType;
            }
        }

        public HttpStatusCode StatusCode
        {
            get
            {
                return response.StatusCode;
            }
        }

        public WebHeaderCollection Headers
        {
            get
            {
                return response.Headers;
            }
        }

        public void Dispose()
        {
            response.Dispose();
        }

        #endregion
    }
}
