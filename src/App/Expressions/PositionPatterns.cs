/*
 * Immutable holder for the four regular-expression strings built by SampleNamePatternBuilder:
 * position id, sample type, single sample group and bracketed sample group list. Values are stored
 * exactly as given, with no validation.
 */
namespace App.Expressions
{
    internal class PositionPatterns
    {
        private readonly string positionId;
        private readonly string sampleType;
        private readonly string sampleGroup;
        private readonly string sampleGroupList;

        /// <summary>
        /// All four parameters are strings, so swapping two arguments would still compile.
        /// CreatePositionPattern passes them in this order.
        /// </summary>
        public PositionPatterns(
            string positionId,
            string sampleType,
            string sampleGroup,
            string sampleGroupList)
        {
            this.positionId = positionId;
            this.sampleType = sampleType;
            this.sampleGroup = sampleGroup;
            this.sampleGroupList = sampleGroupList;
        }

        public string PositionId
        {
            get { return this.positionId; }
        }

        public string SampleType
        {
            get { return this.sampleType; }
        }

        public string SampleGroup
        {
            get { return this.sampleGroup; }
        }

        public string SampleGroupList
        {
            get { return this.sampleGroupList; }
        }
    }
}
