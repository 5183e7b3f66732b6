namespace ReportExport
{
    // Casts of report elements and slide shapes named by the exporters: the As* casts give null for null or
    // another type, the CastTo* casts throw InvalidCastException on another type.

    internal static class ReportTextCaster
    {
        internal static NormeRex.Data.Xml.ReportText CastToReportText(object value)
        {
            return (NormeRex.Data.Xml.ReportText)value;
        }
    }

    internal static class ReportChartCastHelper
    {
        internal static NormeRex.Data.Xml.ReportChart CastToReportChart(object value)
        {
            return (NormeRex.Data.Xml.ReportChart)value;
        }
    }

    internal static class ReportChartCaster
    {
        internal static NormeRex.Data.Xml.ReportChart AsReportChart(object value)
        {
            return value as NormeRex.Data.Xml.ReportChart;
        }
    }

    internal static class GroupTableCaster
    {
        internal static NormeRex.Data.Xml.GroupTable AsGroupTable(object value)
        {
            return value as NormeRex.Data.Xml.GroupTable;
        }
    }

    internal static class ReportEquationCaster
    {
        internal static NormeRex.Data.Xml.ReportEquation AsReportEquation(object value)
        {
            return value as NormeRex.Data.Xml.ReportEquation;
        }
    }

    internal static class ReportHyperlinkCaster
    {
        internal static NormeRex.Data.Xml.ReportHyperlink AsReportHyperlink(object value)
        {
            return value as NormeRex.Data.Xml.ReportHyperlink;
        }
    }

    internal static class SlideTableCaster
    {
        internal static Aspose.Slides.ITable AsSlideTable(object value)
        {
            return value as Aspose.Slides.ITable;
        }
    }

    internal static class AutoShapeInterfaceCaster
    {
        internal static Aspose.Slides.IAutoShape AsAutoShapeInterface(object value)
        {
            return value as Aspose.Slides.IAutoShape;
        }
    }

    internal static class ConnectorCaster
    {
        internal static Aspose.Slides.IConnector AsConnector(object value)
        {
            return value as Aspose.Slides.IConnector;
        }
    }

    internal static class PictureFrameCaster
    {
        internal static Aspose.Slides.IPictureFrame AsPictureFrame(object value)
        {
            return value as Aspose.Slides.IPictureFrame;
        }
    }

    /// <summary>
    /// The type whose assembly holds the converter's resources.
    /// </summary>
    internal static class XmlConverterTypeHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(NormeRex.ReportXmlConversion.XmlConverter).TypeHandle;
        }
    }
}
