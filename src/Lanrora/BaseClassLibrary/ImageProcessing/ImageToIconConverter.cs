using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Lanrora.BaseClassLibrary.ImageProcessing
{
    public class ImageToIconConverter : IImageToIconConverter
    {
        /// <summary>
        /// Output icons are 256 pixels on their longer side, the most that an icon entry records.
        /// </summary>
        private const int ICO_SIZE = 256;
        
        static readonly Dictionary<string, Func<string, string>> fileConverters =
            new Dictionary<string, Func<string, string>>()
            {
                { ".png", IcoFromPngFile }
            };

        static readonly Dictionary<ImageType, Action<Stream, string>> streamConverters =
            new Dictionary<ImageType, Action<Stream, string>>()
            {
                { ImageType.Png, IcoFromPngStream },
            };

        /// <summary>
        /// Only .png, matched case-insensitively, is supported; the icon is written next to the
        /// input with the .ico extension.
        /// </summary>
        public string Convert(string inputPath)
        {
            if (!File.Exists(inputPath))
            {
                throw new ArgumentException("Invalid path");
            }

            var ext = Path.GetExtension(inputPath).ToLowerInvariant();
            if (!fileConverters.ContainsKey(ext))
            {
                throw new ArgumentException("Unsupported file type");
            }

            return fileConverters[ext].Invoke(inputPath);
        }

        public void Convert(Stream inputStream, ImageType imageType, string outputPath)
        {
            if (inputStream == null)
            {
                throw new ArgumentNullException("inputStream");
            }
            if (!streamConverters.ContainsKey(imageType))
            {
                throw new ArgumentException("Unsupported image type");
            }

            streamConverters[imageType].Invoke(inputStream, outputPath);
        }

        private static string IcoFromPngFile(string pngPath)
        {
            string result = Path.ChangeExtension(pngPath, ".ico");
            using (var bitmap = (Bitmap)Image.FromFile(pngPath))
            {
                IcoFromPng(bitmap, result);
            }

            return result;
        }

        private static void IcoFromPngStream(Stream stream, string outputPath)
        {
            using (var bitmap = (Bitmap)Image.FromStream(stream))
            {
                IcoFromPng(bitmap, outputPath);
            }
        }

        private static void IcoFromPng(Bitmap bitmap, string outputPath)
        {
            // The shorter side keeps the aspect ratio, rounded up; for example a 512x300 image
            // becomes 256x150, and a 300x512 one 150x256.
            int destWidth = Math.Min(ICO_SIZE, (int)Math.Ceiling((double)bitmap.Width / bitmap.Height * ICO_SIZE));
            int destHeight = Math.Min(ICO_SIZE, (int)Math.Ceiling((double)bitmap.Height / bitmap.Width * ICO_SIZE));
            using (var resizedBitmap = new Bitmap(bitmap, new Size(destWidth, destHeight)))
            using (var memoryStream = new MemoryStream())
            {
                resizedBitmap.Save(memoryStream, ImageFormat.Png);
                IcoFromBitmapStream(memoryStream, destWidth, destHeight, outputPath);
            }
        }
        /// <summary>
        /// Writes a single-image ICO file whose image data is the PNG bytes stored directly after
        /// the header.
        /// </summary>
        private static void IcoFromBitmapStream(MemoryStream memoryStream, int width, int height, string outputPath)
        {
            // Create truncates an existing file, so no old bytes follow the new icon.
            using (var stream = File.Create(outputPath))
            using (var writer = new BinaryWriter(stream))
            {
                // ICONDIR
                writer.Write((byte)0);  // Reserved. Must always be 0
                writer.Write((byte)0);  // Reserved. Must always be 0
                writer.Write((short)1);  // Type: 1 = Icon, 2 = Cursor
                writer.Write((short)1);  // Count: no of icons embeded

                // ICONDIRENTRY
                // A side of 256 is written as 0, which the format reads as 256.
                writer.Write((byte)width);
                writer.Write((byte)height);
                writer.Write((byte)0);  // colorCount, can be 0 if bit depth is 8 or more
                writer.Write((byte)0);  // Reserved. Must always be 0
                writer.Write((short)0);  // Color Planes
                writer.Write((short)32);  // Bits per pixel
                writer.Write((int)memoryStream.Length);  // Bitmap data size in bytes
                // Offset 22 is the 6 header bytes plus one 16-byte directory entry; it holds only
                // while a single entry is written.
                writer.Write(22);  // Bitmap offset in bytes. Always 22 in our case. 6 for header bytes + 16 for one ICONDIRENTRY

                writer.Write(memoryStream.ToArray());
                writer.Flush();
            }
        }
    }

}
