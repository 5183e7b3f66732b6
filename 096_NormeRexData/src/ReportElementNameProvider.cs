namespace NormeRex.Data
{
    using NormeRex.Data.Xml;

    /// <summary>
    /// Maps each report element type to its display name.
    /// </summary>
    public static class ReportElementNameProvider
    {
        /// <summary>
        /// The order of the switch cases matters: the first matching type wins, so a subtype placed
        /// after its base type would get the base type's name.
        /// </summary>
        public static string GetName(ReportItemBase report)
        {
            string reportName;

            switch (report)
            {
                case Evaluations _:
                    reportName = "Evaluations Table";
                    break;
                case Validations _:
                    reportName = "Validations Table";
                    break;
                case Advice _:
                    reportName = "Advice Table";
                    break;
                case CurveOverlay _:
                    reportName = "Curve Overlay";
                    break;
                case Layout _:
                    reportName = "Layout";
                    break;
                case SampleTable _:
                    reportName = "Sample Table";
                    break;
                case SampleTableCustom _:
                    reportName = "Sample Table (Custom Columns)";
                    break;
                case Matrices _:
                    reportName = "Matrix Table";
                    break;
                case MeasurementMetaData _:
                    reportName = "Measurement Meta Data";
                    break;
                case Notes _:
                    reportName = "Notes";
                    break;
                case SimpleText _:
                    reportName = "Text";
                    break;
                case Transforms _:
                    reportName = "Transforms Configuration";
                    break;
                case XyScatterPlot _:
                    reportName = "Scatter Plot XY";
                    break;
                case MatrixView _:
                    reportName = "Matrix View";
                    break;
                case Histogram _:
                    reportName = "Histogram";
                    break;
                case XyPlot _:
                    reportName = "XY Plot";
                    break;
                case ImportCertification _:
                    reportName = "Import Certification";
                    break;
                // The name shown for this type is "Electronic Signature(s)", which differs from
                // the type name.
                case CertificationNote _:
                    reportName = "Electronic Signature(s)";
                    break;
                case TransformContent _:
                    reportName = "Transform Content";
                    break;
                case Script _:
                    reportName = "Script";
                    break;
                case QCResults _:
                    reportName = "QC Results";
                    break;
                case XmlBlock _:
                    reportName = "Report XML";
                    break;
                // Unlisted types and a null report both fall here rather than throwing an error.
                default:
                    reportName = "Unknown Report Type";
                    break;
            }

            return reportName; 
        }
    }
}
