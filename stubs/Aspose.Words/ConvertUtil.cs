// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words
{
    /// <summary>Unit conversions; a point is 1/72 inch and a pixel is taken at 96 per inch.</summary>
    public static class ConvertUtil
    {
        public static double InchToPoint(double inches)
        {
            return inches * 72.0;
        }

        public static double PixelToPoint(double pixels)
        {
            return pixels * 72.0 / 96.0;
        }
    }
}
