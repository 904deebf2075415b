/*
 * Png is the only named member for the stream overload's type.
 */
namespace Lanrora.BaseClassLibrary.ImageProcessing
{
    public enum ImageType
    {
        Png
    }
}
