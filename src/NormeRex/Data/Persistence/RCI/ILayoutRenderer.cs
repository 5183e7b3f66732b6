/*
 * Defines the rendering surface used for layouts: a font and minimum font size, optional image
 * trimming, a size set with SetSize or passed to the overloads, and output as a bitmap, PNG or
 * EMF.
 */
using System.Drawing;

namespace NormeRex.Data.Persistence.RCI
{
    public enum PositionType
    {
        Square = 0,
        Circle = 1
    }

    public enum FactorDisplay
    {
        None = 0,
        Ratio = 1,
        BracketedRatio = 2,
    }

    /// <summary>
    /// Layout Renderer: Core Internal Renderer
    /// </summary>
    public interface ILayoutRenderer
    {
		string FontName { get; set; }
		bool ShouldTrimImage { get; set; }
		float MinPixelFontSize { get; set; }
		
        Bitmap GenerateBitmap(float width, float height);

        /// <summary>
        /// Without a size, this overload renders at the size set earlier through SetSize.
        /// </summary>
        Bitmap GenerateBitmap();

        void SaveAsPng(string fileName);

        void SaveAsPng(string fileName, float width, float height);

        void SaveAsEmf(string fileName);

        void SaveAsEmf(string fileName, float width, float height);

        void SetSize(float width, float height);
    }
}
