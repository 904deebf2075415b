using System;
using System.Security.Cryptography;
using System.Text;

namespace Lanrora.BaseClassLibrary
{
    public static class HashUtils
    {
        /// <summary>
        /// The SHA-256 of the text's UTF-8 bytes in lower-case hex, stable and safe in a path.
        /// </summary>
        public static string BigHash(string text)
        {
            return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
