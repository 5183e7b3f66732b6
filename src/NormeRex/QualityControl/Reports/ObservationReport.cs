/*
 * Carries what one observation produced. It is either a full report, with a result, report
 * elements and variables all non-null, or an error report that holds only a message and leaves the
 * other three null. The two factory methods are the only way to build one, so the two shapes never
 * mix. Consumers tell them apart by checking for null ReportElements or Variables.
 */
using System;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.QualityControl.Reports
{
    public class ObservationReport
    {
        private readonly string errorMessage;
        private readonly VectorVariable[] variables;
        private readonly ObservationResult result;
        private readonly BaseReportElement[] reportElements;

        private ObservationReport(ObservationResult paramResult = null, BaseReportElement[] paramReportElements = null,
            VectorVariable[] paramVariables = null, string paramErrorMessage = null)
        {
            result = paramResult;
            reportElements = paramReportElements;
            variables = paramVariables;
            errorMessage = paramErrorMessage;
        }

        /// <summary>
        /// Rejects each null argument, so a report built here always has all three parts.
        /// </summary>
        internal static ObservationReport Create(ObservationResult paramResult, BaseReportElement[] paramReportElements,
            VectorVariable[] paramVariables)
        {
            if (paramResult == null)
                throw new ArgumentNullException("result");
            if (paramReportElements == null)
                throw new ArgumentNullException("reportElements");
            if (paramVariables == null)
                throw new ArgumentNullException("variables");
            return new ObservationReport(paramResult, paramReportElements, paramVariables);
        }

        /// <summary>
        /// Every other field stays null, which is why merging replaces this report's elements with
        /// an error text.
        /// </summary>
        internal static ObservationReport CreateError(string paramErrorMessage)
        {
            return new ObservationReport(paramErrorMessage: paramErrorMessage);
        }

        public ObservationResult Result => result;

        public BaseReportElement[] ReportElements => reportElements;
        public VectorVariable[] Variables => variables;

        public string ErrorMessage => errorMessage;
    }
}
