/*
 * Wraps a single BaseReportElementWithId as report content, together with the UTransformNumber,
 * ZPlateIndex and ID values. Every property only stores a value and checks nothing. ReportElement
 * and ID stay null until they are assigned, because the empty constructor sets nothing.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.ReportContents
{
    public class ReportElementWithIdContent : IReportContent
    {
        private int mUTransformNumber;
        private int mZPlateIndex;
        private string mId;
        private BaseReportElementWithId mReportElement;

        public ReportElementWithIdContent()
        {
        }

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

        public BaseReportElementWithId ReportElement
        {
            get => mReportElement;
            set => mReportElement = value;
        }
    }
}
