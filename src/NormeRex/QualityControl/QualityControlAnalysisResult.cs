/*
 * Holds the outcome of an analysis in one of two shapes. The success shape holds a non-null array
 * of observation reports and a print scaling. The error shape holds only a message. Callers check
 * IsSuccess or the null reports array, then either merge the reports into one printable Report or
 * walk the vector variables that all the reports together expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;

namespace NormeRex.QualityControl
{
    public class QualityControlAnalysisResult
    {
        private readonly SheetPrintScaling sheetPrintScaling;
        private readonly bool isSuccess;
        private readonly string errorMessage;
        private readonly ObservationReport[] observationReports;

        /// <summary>
        /// Private so that results come only from FromError or FromReports, which keep each shape
        /// consistent.
        /// </summary>
        private QualityControlAnalysisResult(bool paramIsSuccess, ObservationReport[] paramObservationReports = null, string paramErrorMessage = null,
            SheetPrintScaling paramSheetPrintScaling = default(SheetPrintScaling))
        {
            isSuccess = paramIsSuccess;
            observationReports = paramObservationReports;
            errorMessage = paramErrorMessage;
            sheetPrintScaling = paramSheetPrintScaling;
        }

        private SheetPrintScaling SheetPrintScaling => sheetPrintScaling;

        /// <summary>
        /// The reports array stays null here, which the merge and enumeration methods treat as
        /// having nothing to produce.
        /// </summary>
        internal static QualityControlAnalysisResult FromError(string paramErrorMessage)
        {
            return new QualityControlAnalysisResult(false, paramErrorMessage: paramErrorMessage);
        }

        internal static QualityControlAnalysisResult FromReports(
            ObservationReport[] paramObservationReports, SheetPrintScaling paramSheetPrintScaling = default(SheetPrintScaling))
        {
            if (paramObservationReports == null)
                throw new ArgumentNullException("observationReports");
            return new QualityControlAnalysisResult(true, paramObservationReports, paramSheetPrintScaling: paramSheetPrintScaling);
        }

        public bool IsSuccess => isSuccess;
        public string ErrorMessage => errorMessage;

        public ObservationReport[] ObservationReports => observationReports;

        /// <summary>
        /// Returns null for an error result. Otherwise each report adds its own elements in order.
        /// A report with null elements adds one red error text instead. For example, a report with
        /// three elements followed by an error report gives four items.
        /// </summary>
        public Report GenerateMergedReport()
        {
            if (ObservationReports == null)
            {
                return null;
            }

            return new Report
            {
                Items = ObservationReports
                    .SelectMany(r => r.ReportElements ?? new BaseReportElement[] { GenerateErrorTextElement(r.ErrorMessage) }).ToArray(),
                SheetPrintScaling = SheetPrintScaling,
                SheetPrintScalingSpecified = true
            };
        }

        /// <summary>
        /// Lazy iterator: the reports are read only while the caller enumerates. Reports with null
        /// Variables, such as error reports, are skipped.
        /// </summary>
        public IEnumerable<VectorVariable> EnumerateVariables()
        {
            if (ObservationReports == null)
                yield break;

            foreach (var observationReport in ObservationReports)
            {
                if (observationReport.Variables == null)
                    continue;

                foreach (var observationReportVariable in observationReport.Variables)
                {
                    yield return observationReportVariable;
                }
            }
        }

        private ReportText GenerateErrorTextElement(string paramErrorMessage)
        {
            return new ReportText
            {
                Id = "ErrorText",
                Text = new string[] { paramErrorMessage },
                WrapText = true,
                WrapTextSpecified = true,
                Colour = "red"
            };
        }
    }
}
