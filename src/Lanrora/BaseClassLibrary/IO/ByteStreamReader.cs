/*
 * Wraps a stream, drains it into a byte array in 4 KB chunks, and disposes the stream when the
 * reader itself is disposed.
 */
using System;
using System.IO;

namespace Lanrora.BaseClassLibrary.IO
{
    public class ByteStreamReader : IDisposable
    {
        private readonly Stream inputStream;

        public ByteStreamReader(Stream inputStream)
        {
            this.inputStream = inputStream;
        }

        public byte[] ReadToEnd()
        {
            // A null stream yields this empty array instead of an exception.
            byte[] bytes = new byte[0];

            if (inputStream != null)
            {
                var ms = new MemoryStream();
                var buffer = new byte[4096];
                while (true)
                {
                    var read = inputStream.Read(buffer, 0, buffer.Length);
                    // Read returns 0 only at end of stream, so a short chunk is written and the
                    // loop continues.
                    if (read == 0)
                    {
                        break;
                    }

                    ms.Write(buffer, 0, read);
                }
                bytes = ms.ToArray();
            }
            return bytes;
        }

        public void Dispose()
        {
            inputStream?.Dispose();
        }
    }
}
