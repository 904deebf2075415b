/*
 * Converts by path, returning a string, or from a typed stream into outputPath.
 */
using System.IO;

namespace Lanrora.BaseClassLibrary.ImageProcessing
{
    public interface IImageToIconConverter
    {
        string Convert(string inputPath);
        void Convert(Stream inputStream, ImageType imageType, string outputPath);
    }
}
