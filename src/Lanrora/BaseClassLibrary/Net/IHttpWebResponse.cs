/*
 * The read side of a response: status, headers, content type, body stream, Close.
 */
using System.IO;
using System.Net;

namespace Lanrora.BaseClassLibrary.Net
{
    public interface IHttpWebResponse
    {
        Stream GetResponseStream();
        void Close();
        string ContentType { get; }
        HttpStatusCode StatusCode { get; }
        WebHeaderCollection Headers { get; }
    }
}
