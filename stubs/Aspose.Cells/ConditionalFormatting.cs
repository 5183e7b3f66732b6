// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// The conditional formats of a worksheet. Each entry is a set of areas with a set of
    /// conditions; they are written into the ClosedXML sheet when the workbook is saved.
    /// </summary>
    public class ConditionalFormattingCollection
    {
        private readonly Worksheet worksheet;
        private readonly List<FormatConditionCollection> formats = new List<FormatConditionCollection>();
        private readonly List<IXLConditionalFormat> written = new List<IXLConditionalFormat>();

        internal ConditionalFormattingCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public FormatConditionCollection this[int index] => this.formats[index];

        /// <summary>Adds an empty set of areas and conditions; gives its index.</summary>
        public int Add()
        {
            this.formats.Add(new FormatConditionCollection());
            return this.formats.Count - 1;
        }

        internal void Flush()
        {
            var old = new HashSet<IXLConditionalFormat>(this.written);
            this.worksheet.XL.ConditionalFormats.Remove(f => old.Contains(f));
            this.written.Clear();
            foreach (var format in this.formats)
            {
                foreach (var area in format.Areas)
                {
                    var range = this.worksheet.XL.Range(area.StartRow + 1, area.StartColumn + 1, area.EndRow + 1, area.EndColumn + 1);
                    foreach (var condition in format.Conditions)
                    {
                        var cf = range.AddConditionalFormat();
                        condition.WriteTo(cf);
                        this.written.Add(cf);
                    }
                }
            }
        }
    }

    /// <summary>The areas and the conditions of one conditional format.</summary>
    public class FormatConditionCollection
    {
        internal List<CellArea> Areas { get; } = new List<CellArea>();

        internal List<FormatCondition> Conditions { get; } = new List<FormatCondition>();

        public FormatCondition this[int index] => this.Conditions[index];

        public int AddArea(CellArea cellArea)
        {
            this.Areas.Add(cellArea);
            return this.Areas.Count - 1;
        }

        public int AddCondition(FormatConditionType type)
        {
            this.Conditions.Add(new FormatCondition(type));
            return this.Conditions.Count - 1;
        }
    }

    /// <summary>One condition: a data bar or a colour scale.</summary>
    public class FormatCondition
    {
        internal FormatCondition(FormatConditionType type)
        {
            this.Type = type;
        }

        public FormatConditionType Type { get; }

        public DataBar DataBar { get; } = new DataBar();

        public ColorScale ColorScale { get; } = new ColorScale();

        internal void WriteTo(IXLConditionalFormat cf)
        {
            if (this.Type == FormatConditionType.DataBar)
            {
                var bar = this.DataBar;
                var color = bar.Color.IsEmpty ? XLColor.FromArgb(99, 142, 198) : XLColor.FromColor(bar.Color);
                var min = cf.DataBar(color, false);
                var max = bar.MinCfvo.Type == FormatConditionValueType.Number
                    ? min.Minimum(XLCFContentType.Number, ToDouble(bar.MinCfvo.Value))
                    : min.LowestValue();
                if (bar.MaxCfvo.Type == FormatConditionValueType.Number)
                    max.Maximum(XLCFContentType.Number, ToDouble(bar.MaxCfvo.Value));
                else
                    max.HighestValue();
            }
            else
            {
                var scale = this.ColorScale;
                var mid = cf.ColorScale().LowestValue(XLColor.FromColor(scale.MinColor));
                if (scale.Is3ColorScale)
                    mid.Midpoint(XLCFContentType.Percentile, 50, XLColor.FromColor(scale.MidColor)).HighestValue(XLColor.FromColor(scale.MaxColor));
                else
                    mid.HighestValue(XLColor.FromColor(scale.MaxColor));
            }
        }

        private static double ToDouble(object value)
        {
            return value == null ? 0 : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A data bar: bar colour, limits, fill and border.</summary>
    public class DataBar
    {
        public Color Color { get; set; } = Color.Empty;

        public int MinLength { get; set; } = 10;

        public int MaxLength { get; set; } = 90;

        public ConditionalFormattingValue MinCfvo { get; } = new ConditionalFormattingValue { Type = FormatConditionValueType.AutomaticMin };

        public ConditionalFormattingValue MaxCfvo { get; } = new ConditionalFormattingValue { Type = FormatConditionValueType.AutomaticMax };

        public DataBarFillType BarFillType { get; set; } = DataBarFillType.Gradient;

        public DataBarBorder BarBorder { get; } = new DataBarBorder();
    }

    /// <summary>One limit of a data bar.</summary>
    public class ConditionalFormattingValue
    {
        public FormatConditionValueType Type { get; set; }

        public object Value { get; set; }
    }

    /// <summary>The border of a data bar.</summary>
    public class DataBarBorder
    {
        public DataBarBorderType Type { get; set; }

        public Color Color { get; set; } = Color.Empty;
    }

    /// <summary>A two- or three-colour scale.</summary>
    public class ColorScale
    {
        private Color midColor = Color.Empty;

        public Color MinColor { get; set; } = Color.Empty;

        /// <summary>Setting a middle colour makes a three-colour scale.</summary>
        public Color MidColor
        {
            get => this.midColor;
            set
            {
                this.midColor = value;
                this.Is3ColorScale = !value.IsEmpty;
            }
        }

        public Color MaxColor { get; set; } = Color.Empty;

        internal bool Is3ColorScale { get; set; } = true;
    }

    public enum FormatConditionType
    {
        ColorScale,
        DataBar,
    }

    public enum FormatConditionValueType
    {
        AutomaticMax,
        AutomaticMin,
        Number,
    }

    public enum DataBarFillType
    {
        Gradient,
        Solid,
    }

    public enum DataBarBorderType
    {
        None,
        Solid,
    }
}
