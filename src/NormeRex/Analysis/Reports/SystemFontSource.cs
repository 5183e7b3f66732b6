/*
 * Supplies the font families installed on the machine, read once from WPF's system font list at
 * construction and returned unchanged afterwards.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace NormeRex.Analysis.Reports
{
    public class SystemFontSource : IFontSource
    {
        private readonly ICollection<FontFamily> fonts;

        public SystemFontSource()
        {
            fonts = System.Windows.Media.Fonts.SystemFontFamilies;
        }

        public ICollection<FontFamily> Fonts => fonts;
    }
}
