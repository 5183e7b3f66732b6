/*
 * Gives each report element a fixed display name chosen by its runtime type. The names are written
 * out as English text rather than built from the type names, so some read differently, such as
 * Report XML for an XmlReport.
 */
namespace NormeRex.Data
{
    using NormeRex.Data.Xml;

    public static class ReportElementNameProvider
    {
        /// <summary>
        /// Accepts any ReportItemBase and always returns a name; unrecognised input gets a fallback
        /// string instead of an exception.
        /// </summary>
        public static string GetName(ReportItemBase report)
        {
            string reportName;

            // Cases are tried from top to bottom and the first type that matches wins. If one
            // report type derives from another that is listed earlier, it gets the earlier name. A
            // report type with no case here falls through to the default.
            switch (report)
            {
                case EvaluationsTableReport _:
                    reportName = "Evaluations Table";
                    break;
                case ValidationsTableReport _:
                    reportName = "Validations Table";
                    break;
                case AdviceTableReport _:
                    reportName = "Advice Table";
                    break;
                case CurveOverlayReport _:
                    reportName = "Curve Overlay";
                    break;
                case LayoutReport _:
                    reportName = "Layout";
                    break;
                case SampleTableReport _:
                    reportName = "Sample Table";
                    break;
                case SampleTableCustomColumnsReport _:
                    reportName = "Sample Table (Custom Columns)";
                    break;
                case MatrixTableReport _:
                    reportName = "Matrix Table";
                    break;
                case MeasurementMetaDataReport _:
                    reportName = "Measurement Meta Data";
                    break;
                case NotesReport _:
                    reportName = "Notes";
                    break;
                case TextReport _:
                    reportName = "Text";
                    break;
                case TransformsConfigurationReport _:
                    reportName = "Transforms Configuration";
                    break;
                case ScatterPlotXYReport _:
                    reportName = "Scatter Plot XY";
                    break;
                case MatrixViewReport _:
                    reportName = "Matrix View";
                    break;
                case HistogramReport _:
                    reportName = "Histogram";
                    break;
                case XYPlotReport _:
                    reportName = "XY Plot";
                    break;
                case ImportCertificationReport _:
                    reportName = "Import Certification";
                    break;
                case ElectronicSignatureReport _:
                    // The name covers one or more signatures in the same report.
                    reportName = "Electronic Signature(s)";
                    break;
                case TransformContentReport _:
                    reportName = "Transform Content";
                    break;
                case ScriptReport _:
                    reportName = "Script";
                    break;
                case QCResultsReport _:
                    reportName = "QC Results";
                    break;
                case XmlReport _:
                    reportName = "Report XML";
                    break;
                // A null report also lands here, because a type pattern never matches null.
                default:
                    reportName = "Unknown Report Type";
                    break;
            }

            return reportName; 
        }
    }
}
