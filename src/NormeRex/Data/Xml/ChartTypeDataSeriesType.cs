using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType=true)]
    public enum ChartTypeDataSeriesType
    {
        /// <remarks/>
        Calculated,

        /// <remarks/>
        InputPoints,

        /// <remarks/>
        FitLine,

        /// <remarks/>
        General,

        /// <remarks/>
        MoveableX,

        /// <remarks/>
        MoveableY,

        /// <remarks/>
        Kinetic,

        /// <remarks/>
        SinglePointAxisMarker,

        /// <remarks/>
        Curve,

        /// <remarks/>
        Band,

        /// <remarks/>
        Break,

        /// <remarks/>
        FillPoint,

        /// <remarks/>
        FillLine,

        /// <remarks/>
        Span,

        /// <remarks/>
        colorPlotPoint,

        /// <summary>A line through its points, without markers.</summary>
        Line,

        /// <summary>Markers only, no line (a table's points).</summary>
        TableLackPoints,

        /// <summary>A vertical line at its X.</summary>
        VerticalLine,

        /// <summary>A polynomial trend line.</summary>
        Polynomial,

        /// <summary>Markers joined by straight lines.</summary>
        NoSmoothMarker,

        /// <summary>A line without markers.</summary>
        NoPoint,
    }
}
