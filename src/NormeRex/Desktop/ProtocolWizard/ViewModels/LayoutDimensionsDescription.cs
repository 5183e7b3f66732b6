/*
 * Holds a fixed width and height, or marks itself as custom when built with no arguments, and
 * turns this into display text. ToString returns the same text, so lists bound to these objects
 * show it.
 */
using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{

    /// <summary>
    ///     Describes the dimensions of a layout, or a custom layout.
    /// </summary>
    public class LayoutDimensionsDescription : ObservableObject
    {
        private readonly bool _isCustom;
        private readonly int _width;
        private readonly int _height;

        public LayoutDimensionsDescription()
        {
            _isCustom = true;
        }

        public LayoutDimensionsDescription(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public string Description
        {
            get
            {
                if (!_isCustom)
                {
                    // For example, width 8 and height 12 give "8x12 (96)"; a custom instance
                    // leaves width and height at zero.
                    return string.Format("{0}x{1} ({2})", Width, Height, Width * Height);
                }

                return "Custom";
            }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
