/*
 * Plate width and height; their product, such as 12 × 8 = 96, sizes each matrix.
 */
namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels
{
  internal class Dimensions
  {
    public Dimensions(int width, int height)
    {
      Width = width;
      Height = height;
    }

    public int Width { get; }
    public int Height { get; }
  }
}
