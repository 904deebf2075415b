using System;

namespace UtilityDotNet
{
    public static class UrlHandler
    {
        /// <summary>
        /// The URL without its query and fragment, so that tokens in them stay out of the logs; an
        /// empty string for text that is not an absolute URL.
        /// </summary>
        public static string GetUrlForLogs(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.GetLeftPart(UriPartial.Path) : string.Empty;
        }
    }
}
