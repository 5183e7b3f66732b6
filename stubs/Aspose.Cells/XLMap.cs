// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>Conversions between this library's values and ClosedXML's.</summary>
    internal static class XLMap
    {
        public static Color ToColor(XLColor color)
        {
            if (color == null || !color.HasValue)
                return Color.Empty;
            try
            {
                return color.ColorType == XLColorType.Color ? color.Color : Color.Empty;
            }
            catch (System.Exception)
            {
                return Color.Empty;
            }
        }

        public static FontUnderlineType FromXL(XLFontUnderlineValues value)
        {
            return value == XLFontUnderlineValues.None ? FontUnderlineType.None : FontUnderlineType.Single;
        }

        public static XLFontUnderlineValues ToXL(FontUnderlineType value)
        {
            return value == FontUnderlineType.Single ? XLFontUnderlineValues.Single : XLFontUnderlineValues.None;
        }

        public static BackgroundType FromXL(XLFillPatternValues value)
        {
            return value == XLFillPatternValues.None ? BackgroundType.None : BackgroundType.Solid;
        }

        public static XLFillPatternValues ToXL(BackgroundType value)
        {
            return value == BackgroundType.Solid ? XLFillPatternValues.Solid : XLFillPatternValues.None;
        }

        public static CellBorderType FromXL(XLBorderStyleValues value)
        {
            switch (value)
            {
                case XLBorderStyleValues.None: return CellBorderType.None;
                case XLBorderStyleValues.Dotted: return CellBorderType.Dotted;
                case XLBorderStyleValues.Medium: return CellBorderType.Medium;
                case XLBorderStyleValues.MediumDashed: return CellBorderType.MediumDashed;
                case XLBorderStyleValues.Thick: return CellBorderType.Thick;
                default: return CellBorderType.Thin;
            }
        }

        public static XLBorderStyleValues ToXL(CellBorderType value)
        {
            switch (value)
            {
                case CellBorderType.Dotted: return XLBorderStyleValues.Dotted;
                case CellBorderType.Medium: return XLBorderStyleValues.Medium;
                case CellBorderType.MediumDashed: return XLBorderStyleValues.MediumDashed;
                case CellBorderType.Thick: return XLBorderStyleValues.Thick;
                case CellBorderType.Thin: return XLBorderStyleValues.Thin;
                default: return XLBorderStyleValues.None;
            }
        }

        public static TextAlignmentType FromXL(XLAlignmentHorizontalValues value)
        {
            switch (value)
            {
                case XLAlignmentHorizontalValues.Center:
                case XLAlignmentHorizontalValues.CenterContinuous: return TextAlignmentType.Center;
                case XLAlignmentHorizontalValues.Justify:
                case XLAlignmentHorizontalValues.Distributed: return TextAlignmentType.Justify;
                case XLAlignmentHorizontalValues.Left: return TextAlignmentType.Left;
                case XLAlignmentHorizontalValues.Right: return TextAlignmentType.Right;
                default: return TextAlignmentType.General;
            }
        }

        public static XLAlignmentHorizontalValues ToXLHorizontal(TextAlignmentType value)
        {
            switch (value)
            {
                case TextAlignmentType.Center: return XLAlignmentHorizontalValues.Center;
                case TextAlignmentType.Justify: return XLAlignmentHorizontalValues.Justify;
                case TextAlignmentType.Left: return XLAlignmentHorizontalValues.Left;
                case TextAlignmentType.Right: return XLAlignmentHorizontalValues.Right;
                default: return XLAlignmentHorizontalValues.General;
            }
        }

        public static TextAlignmentType FromXL(XLAlignmentVerticalValues value)
        {
            switch (value)
            {
                case XLAlignmentVerticalValues.Top: return TextAlignmentType.Top;
                case XLAlignmentVerticalValues.Center: return TextAlignmentType.Center;
                case XLAlignmentVerticalValues.Justify:
                case XLAlignmentVerticalValues.Distributed: return TextAlignmentType.Justify;
                default: return TextAlignmentType.Bottom;
            }
        }

        public static XLAlignmentVerticalValues ToXLVertical(TextAlignmentType value)
        {
            switch (value)
            {
                case TextAlignmentType.Top: return XLAlignmentVerticalValues.Top;
                case TextAlignmentType.Center: return XLAlignmentVerticalValues.Center;
                case TextAlignmentType.Justify: return XLAlignmentVerticalValues.Justify;
                default: return XLAlignmentVerticalValues.Bottom;
            }
        }
    }
}
