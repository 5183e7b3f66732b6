/*
 * Carries one evaluation table for a report. It holds a table data object, an optional element
 * alignment, and the UTransformNumber, ZPlateIndex and ID values that each IReportContent class in
 * these files keeps. Every member only stores a value and nothing is computed.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.ReportContents
{
    public class EvaluationTable : IReportContent
    {
        private BaseReportElementWithIdElementAlignment? mElementAlignment;
        private readonly EvaluationTableData mTableData;
        private int mUTransformNumber;
        private int mZPlateIndex;
        private string mId;

        public EvaluationTable()
        {
            // Created once here and kept in a readonly field, so callers fill this instance
            // through TableData instead of replacing it.
            mTableData = new EvaluationTableData();
        }

        public BaseReportElementWithIdElementAlignment? ElementAlignment
        {
            get => mElementAlignment;
            set => mElementAlignment = value;
        }

        public EvaluationTableData TableData => mTableData;

        public int UTransformNumber
        {
            get => mUTransformNumber;
            set => mUTransformNumber = value;
        }

        public int ZPlateIndex
        {
            get => mZPlateIndex;
            set => mZPlateIndex = value;
        }

        public string ID
        {
            get => mId;
            set => mId = value;
        }
    }
}
