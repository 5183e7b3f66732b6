/*
 * Pairs a rule symbol with a display name and an image. The image is loaded once in the
 * constructor from an embedded PNG resource.
 */
using System;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Tools.Converters;

namespace NormeRex.Desktop.Controls
{
    internal class SymbolModel
    {
        public SymbolModel(RuleSymbol symbol, string displayName, string imagePath)
        {
            this.Symbol = symbol;
            this.DisplayName = displayName;
            this.Image = LoadImage(imagePath);
        }

        public RuleSymbol Symbol { get; }

        public string DisplayName { get; }

        public ImageSource Image { get; }

        private static BitmapImage LoadImage(string imageName)
        {
            // A null or empty name means the symbol has no image.
            if (string.IsNullOrEmpty(imageName))
            {
                return null;
            }

            try
            {
                var a = Assembly.GetAssembly(typeof(BooleanOppositeConverter));
                return new BitmapImage(new Uri("pack://application:,,,/" + a.GetName().Name + ";component/Assets/Images/" + imageName + ".png"));
            }
            catch (Exception)
            {
                // A failure while building the URI or the bitmap leaves the symbol without an
                // image instead of throwing from the constructor.
                return null;
            }
        }
    }
}
