/*
 * Holds a fixed plate width and height; GetSize multiplies them, so 12 by 8 gives 96.
 */
namespace NormeRex.ImportMethods
{
    public class PlateDimensions
    {
        public PlateDimensions(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public int GetSize() => Width * Height;
    }
}
