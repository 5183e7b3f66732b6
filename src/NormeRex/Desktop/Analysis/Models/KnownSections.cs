/*
 * Constant names and assaySectionID values for the results, overview and sample ID sections.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.Models
{
    public static class KnownSections
    {
        public const string SampleIdsSectionName = "Sample IDs";
        public const string ResultsSectionName = "Results";

        /// <summary>
        /// Results are identified by the SignalMeasurement section ID.
        /// </summary>
        public const assaySectionID ResultsSectionId = assaySectionID.SignalMeasurement;
        public const assaySectionID OverviewSectionId = assaySectionID.Overview;
        public const assaySectionID SampleIdsSectionId = assaySectionID.IDs;
    }
}
