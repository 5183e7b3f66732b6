/*
 * Gathers small helpers for rendering report output: a pair of left/right border flags for a cell,
 * routines that merge font settings into Aspose Words, Cells and Slides font objects or into HTML
 * writer style attributes, extension methods that resolve shape or icon colours, type and geometry
 * on a TableCell, and a loader for PNG images embedded as manifest resources. The font routines
 * share one merge rule: a non-empty name or non-zero size from the settings wins, and otherwise
 * the font keeps its current value. The shape helpers take a useIcon flag. When it is true they
 * read the cell's ShapeIcon* properties, and when it is false they read cell.Shape, falling back
 * to fixed defaults when the chosen source has no value.
 */
using System;
using System.Drawing;
using System.IO;
using NormeRex.Data.Xml;

namespace ReportExport
{

    // ------------------------------------------------------------------------
    internal class CellBorderState
    {
        /// <summary>
        /// Both flags start false, so a new state reports no border on either side until a caller
        /// sets one.
        /// </summary>
        private bool leftBorderPresence = false, rightBorderPresence = false;

        public CellBorderState() { }

        // --------------------------------------------------------------------
        internal bool LeftBorderPresence  { get { return leftBorderPresence; } set { leftBorderPresence = value; } }
        internal bool RightBorderPresence { get { return rightBorderPresence; } set { rightBorderPresence = value; } }
    }

    // ------------------------------------------------------------------------
    internal static class FontFormatter
    {
        // --------------------------------------------------------------------
        private static string NonEmptyOrDefault(string fallback, string value) { return (String.IsNullOrEmpty(value) ? fallback : value); }
        /// <summary>
        /// Zero counts as "not set" and the fallback is the first argument: NonZeroOrDefault(11, 0)
        /// returns 11, while NonZeroOrDefault(11, 9) returns 9.
        /// </summary>
        internal static int    NonZeroOrDefault(int    fallback, int    value) { return (value == 0 ? fallback : value); }
        /// <summary>
        /// The comparison is exact, so only a size of exactly 0 falls back; negative or tiny
        /// non-zero values pass through unchanged.
        /// </summary>
        internal static double NonZeroOrDefault(double fallback, double value) { return (value == 0         ? fallback : value); }

        // --------------------------------------------------------------------
        internal static void AddFontStyleAttributes(System.Web.UI.HtmlTextWriter writer, WatermarkSettingsBase settings)
        {
            // AddStyleAttribute queues the attribute on the writer, so both font attributes end up
            // on the next tag the caller begins rendering.
            writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.FontFamily, settings.EffectiveFontName);
            // Invariant culture keeps the decimal separator a dot whatever the thread culture,
            // e.g. a size of 10.5 is written as "10.5pt" rather than "10,5pt".
            writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.FontSize,   String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}pt", settings.EffectiveFontSize));
        }

        // --------------------------------------------------------------------
        internal static void ApplyFont(Aspose.Words           .Font font, WatermarkSettingsBase settings) { if (font    ==                                      null                             ) { throw new ArgumentNullException("font");     } if (settings ==                         null) { throw new ArgumentNullException("reportProps"); } string v = NonEmptyOrDefault(font.Name,     settings.EffectiveFontName); if (!String.IsNullOrEmpty(v)) { if (!String.Equals(v, font.Name,     StringComparison.OrdinalIgnoreCase)) { font.Name = v; } } double w = NonZeroOrDefault(font.Size,     settings.EffectiveFontSize); font.Size           = w; }
        /// <summary>
        /// After the null checks this hands off to the private Cells overload with the settings'
        /// effective name and size, so Cells fonts follow the same merge rule.
        /// </summary>
        internal static void ApplyFont(Aspose.Cells           .Font font, WatermarkSettingsBase settings) { if (font    ==                                      null                             ) { throw new ArgumentNullException("font");     } if (settings ==                         null) { throw new ArgumentNullException("reportProps"); } ApplyFont(font,                               settings.EffectiveFontName,  settings.EffectiveFontSize); }
        /// <summary>
        /// Uses the same merge path but takes a SheetLayoutState's default name and size instead of
        /// the effective settings.
        /// </summary>
        internal static void ApplyDefaultFont(Aspose.Cells           .Font font, SheetLayoutState settings) { if (font    ==                                      null                             ) { throw new ArgumentNullException("font");     } if (settings ==                         null) { throw new ArgumentNullException("reportProps"); } ApplyFont(font,                               settings.DefaultFontName,                    settings.DefaultFontSize); }

        // --------------------------------------------------------------------
        private static void ApplyFont(Aspose.Cells           .Font font, string fontName, double fontSize)  { if (font == null) { throw new ArgumentNullException("font"); } string v = NonEmptyOrDefault(font.Name, fontName);      if (!String.IsNullOrEmpty(v)) { if (!String.Equals(v, font.Name, StringComparison.OrdinalIgnoreCase)) { font.Name = v; } } double w = NonZeroOrDefault(font.Size,  fontSize); font.DoubleSize  = w; }

        // --------------------------------------------------------------------
        internal static void ApplyPortionFont(Aspose.Slides.IBasePortionFormat portionFormat, WatermarkSettingsBase settings)
        {
            if (portionFormat == null) {                                                                  throw new ArgumentNullException("portionFormat"); }
            if (settings  == null) {                                                                  throw new ArgumentNullException("reportProps"); }
            // The current name is read only from the complex-script slot; the null-conditional
            // gives null when that slot is empty, so a non-empty settings name is then taken as
            // is.
            string v = NonEmptyOrDefault(portionFormat.ComplexScriptFont?.FontName, settings.EffectiveFontName);
            if (!String.IsNullOrEmpty(v))
            {
                // The match ignores case, so "arial" against "Arial" counts as unchanged and no
                // font data is replaced; a null current name never matches a non-empty v.
                if (!String.Equals(v, portionFormat.ComplexScriptFont?.FontName, StringComparison.OrdinalIgnoreCase))
                {
                    // All four script slots get the same family so Latin, East Asian,
                    // complex-script and symbol runs render alike, even though only the
                    // complex-script slot was compared above.
                    portionFormat.ComplexScriptFont = new Aspose.Slides.FontData(v);
                    portionFormat.EastAsianFont     = new Aspose.Slides.FontData(v);
                    portionFormat.LatinFont         = new Aspose.Slides.FontData(v);
                    portionFormat.SymbolFont        = new Aspose.Slides.FontData(v);
                }
            }
            // FontHeight is widened to double to reuse the NonZeroOrDefault rule and then narrowed
            // back. When the effective size is 0, a current height of 18 stays 18.
            float w = (float) NonZeroOrDefault((double) portionFormat.FontHeight, settings.EffectiveFontSize);
            // The height is only assigned when it differs, so an unchanged portion is left
            // untouched.
            if (w != portionFormat.FontHeight) { portionFormat.FontHeight = w; }
        }
    }

    // ------------------------------------------------------------------------
    internal static class ShapeIconExtensions
    {
        // --------------------------------------------------------------------
        private const double DefaultIconWidth = 16.0, DefaultIconHeight = 16.0, DefaultIconTop = 2.0, DefaultIconLeft = 2.0;

        // --------------------------------------------------------------------
        internal static bool HasShapeIconSettings(this TableCell cell) { return cell.ShapeIconTypeSpecified || cell.ShapeIconHeightSpecified || cell.ShapeIconLeftSpecified || cell.ShapeIconTopSpecified || cell.ShapeIconWidthSpecified || !String.IsNullOrEmpty(cell.ShapeIconFillColour) || !String.IsNullOrEmpty(cell.ShapeIconLineColour); }

        // --------------------------------------------------------------------
        internal static string        GetShapeFillColour(this TableCell cell, bool useIcon) { if ( useIcon && String.IsNullOrEmpty(cell.ShapeIconFillColour)) { return Color.White.Name;                    } if (!useIcon && String.IsNullOrEmpty(cell.Shape.FillColour     )) { return Color.White.Name;                    } if (!useIcon                                                                        ) { return   cell.Shape.FillColour;                                                                                                                        } return cell.ShapeIconFillColour; }
        /// <summary>
        /// An empty colour on the chosen source falls back to Color.Black's name, just as the fill
        /// getter above falls back to white. Otherwise the source's own string is returned without
        /// validation.
        /// </summary>
        internal static string        GetShapeLineColour(this TableCell cell, bool useIcon) { if ( useIcon && String.IsNullOrEmpty(cell.ShapeIconLineColour)) { return Color.Black.Name;                    } if (!useIcon && String.IsNullOrEmpty(cell.Shape.LineColour     )) { return Color.Black.Name;                    } if (!useIcon                                                                        ) { return   cell.Shape.LineColour;                                                                                                                        } return cell.ShapeIconLineColour; }
        /// <summary>
        /// When the chosen source has no type specified, the result is the default value of
        /// ShapeIconType, produced by new.
        /// </summary>
        internal static ShapeIconType GetShapeIconType(this TableCell cell, bool useIcon) { if ((useIcon && !cell.ShapeIconTypeSpecified    ) || (!useIcon && !cell.Shape.TypeSpecified     )) { return new ShapeIconType();                                                                                                                                                                       } if (!useIcon                                                                        ) { return   cell.Shape.Type;                                                                                                                        } return cell.ShapeIconType; }
        /// <summary>
        /// Width and height depend only on the Specified flags and fall back to 16 when the flag is
        /// unset. A specified width of 0 is therefore returned as 0, not replaced.
        /// </summary>
        internal static double        GetShapeIconWidth(this TableCell cell, bool useIcon) { if ((useIcon && !cell.ShapeIconWidthSpecified  ) || (!useIcon && !cell.Shape.WidthSpecified   )) { return DefaultIconWidth;                                                                                                                                                              } return useIcon ? cell.ShapeIconWidth : cell.Shape.Width; }
        internal static double        GetShapeIconHeight(this TableCell cell, bool useIcon) { if ((useIcon && !cell.ShapeIconHeightSpecified ) || (!useIcon && !cell.Shape.HeightSpecified  )) { return DefaultIconHeight;                                                                                                                                                              } return useIcon ? cell.ShapeIconHeight : cell.Shape.Height; }
        /// <summary>
        /// Top falls back to 2 whenever HasShapeTop is false for the chosen source.
        /// </summary>
        internal static double        GetShapeIconTop(this TableCell cell, bool useIcon) { if (!HasShapeTop(cell, useIcon)                                            ) { return DefaultIconTop; } return useIcon ? cell.ShapeIconTop  : cell.Shape.Top  ; }
        /// <summary>
        /// Unlike the width and height getters, this check returns false rather than reading
        /// cell.Shape when useIcon is false and Shape is null.
        /// </summary>
        internal static bool          HasShapeTop(this TableCell cell, bool useIcon) { if (!useIcon && cell.Shape == null                                                              ) { return false;                                 } return useIcon ? cell.ShapeIconTopSpecified  : !useIcon ? cell.Shape.TopSpecified  : false; }
        /// <summary>
        /// Left mirrors top: HasShapeLeft decides, and a missing value, including a null Shape with
        /// useIcon false, yields 2.
        /// </summary>
        internal static double        GetShapeIconLeft(this TableCell cell, bool useIcon) { if (!HasShapeLeft(cell, useIcon)                                           ) { return DefaultIconLeft; } return useIcon ? cell.ShapeIconLeft : cell.Shape.Left ; }
        internal static bool          HasShapeLeft(this TableCell cell, bool useIcon) { if (!useIcon && cell.Shape == null                                                              ) { return false;                                 } return useIcon ? cell.ShapeIconLeftSpecified : !useIcon ? cell.Shape.LeftSpecified : false; }
    }

    // ------------------------------------------------------------------------
    class StockImageLoader
    {
        // ------------------------------------------------------------------------
        public static Stream OpenStockImage(StockImageType      type)
        {
            // The enum member's name becomes the resource file name, e.g. Calendar loads
            // "NormeRex.ReportXmlConversion.Assets.StockImages.Calendar.png".
            return OpenStockImageByName(type.ToString());
        }

        /// <summary>
        /// Returns an open resource stream; the caller owns it and must dispose it.
        /// </summary>
        public static Stream OpenStockImageByName(string name)
        {
            // Manifest resource lookup matches the full dotted name, so the prefix and the image
            // name's spelling must match the embedded resource exactly.
            var resourceName = StringConcat3.Concat("NormeRex.ReportXmlConversion.Assets.StockImages.", name, ".png");
            // An ApplicationException is rethrown unchanged so the not-found message is not
            // wrapped twice; any other failure is wrapped with the resource name and kept as the
            // inner exception.
            try
            {
                // The resources are read from the assembly that defines the type behind
                // XmlConverterTypeHandle, not from the calling assembly.
                var assembly       = Type.GetTypeFromHandle(XmlConverterTypeHandle.GetTypeHandle()).Assembly;
                var assemblyStream = assembly.GetManifestResourceStream(resourceName);
                // GetManifestResourceStream returns null instead of throwing for an unknown name,
                // so null is turned into an error naming the resource and the assembly location.
                return assemblyStream ?? throw new ApplicationException(StringConcat4.Concat("Unable to find ", resourceName, " in assembly ", assembly.Location));
            }
            catch (ApplicationException) { throw; }
            catch (Exception ex)         { throw new ApplicationException(StringConcat3.Concat("Unable to load a stock image (", resourceName, ")."), ex); }
        }

        // ------------------------------------------------------------------------
        public static byte[] ReadStockImageBytes(string name)
        {
            // The using blocks dispose both streams even if the copy fails, and the caller
            // receives plain bytes with nothing to dispose.
            using (var stream      = new MemoryStream())
            using (var imageStream = OpenStockImageByName(name))
            {
                imageStream.CopyTo(stream);
                // ToArray copies only the bytes written, not the MemoryStream's spare buffer
                // capacity.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Maps each stock image type to a run of spaces. The groups give 4, 6, 8, 16, 32 or 64
        /// spaces.
        /// </summary>
        public static string GetIndentation(StockImageType type)
        {
            switch (type)
            {
                // Each group of five case labels falls through to one shared return. Mouse, for
                // example, reaches the 16-space branch.
                case StockImageType.ArrowheadPink :
                case StockImageType.Microsoft     :
                case StockImageType.ProductA      :
                case StockImageType.ProductB      :
                case StockImageType.ProductC      : return new String(' ',  4);
                case StockImageType.Calendar      :
                case StockImageType.DataVisual    :
                case StockImageType.EDA           :
                case StockImageType.Fumapic       :
                case StockImageType.Tool          : return new String(' ',  6);
                case StockImageType.Beaker        :
                case StockImageType.CylinderPink  :
                case StockImageType.FlaskRed      :
                case StockImageType.IEDDevice     :
                case StockImageType.WELL384       : return new String(' ',  8);
                case StockImageType.Animal        :
                case StockImageType.Face          :
                case StockImageType.MacSharePoint :
                case StockImageType.Mouse         :
                case StockImageType.RAT           : return new String(' ', 16);
                case StockImageType.Book          :
                case StockImageType.BP            :
                case StockImageType.Car           :
                case StockImageType.Desktop       :
                case StockImageType.Man           : return new String(' ', 32);
                case StockImageType.Graph         :
                case StockImageType.InkPen        :
                case StockImageType.Notebook      :
                case StockImageType.Property      :
                case StockImageType.Traffic       : return new String(' ', 64);
                // Any type not listed, including an out-of-range enum value, gets an empty string
                // rather than an exception.
                default: return String.Empty;
            }
        }
    }
}
