using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.ReportElements;
using AssayRun;
using NormeRex.PlugIns.Interfaces;

namespace AssayPlugIns.Analysis
{
    public abstract partial class AnalysisPlugInBase : AnalysisAdvice, IAnalysisPlugIn, IAnalysisAdvice
    {
        /// <summary>
        /// The results table of all the sample groups of the given types on the plate (in the order of the
        /// sample types), where the results hold one row for each of those groups, in that order: a row a
        /// group, its name (and icon), then a column a matrix of the results (its replicates and average).
        /// </summary>
        protected IEnumerable<XElement> CreateResultsGroupTableForAllSamples(ReportResults results, int plateNum, List<int> typesToInclude, string targetSheetName = "")
        {
            var sampleGroups = GetSampleGroups(plateNum, typesToInclude).ToArray();
            var matrices = results.Matrices.Where(m => m.Include && !(m.ExcludeIfEmpty && m.All(g => !g.HasEndpoint))).ToArray();
            bool showReplicates = !results.AreAllGroupsSinglet;

            var header = new XElement("Header",
                results.IncludeSampleIcon ? ReportElementHelpers.NewColHeaderForSampleTypeGraphic() : null,
                ReportElementHelpers.NewColAutoFit("Sample"),
                matrices.Select(m => MatrixHeaderCols(m, showReplicates, false)));

            var rows = sampleGroups.Select((sampleGroup, row) => new XElement("Row",
                ReportElementHelpers.NewColsSampleName(results.IncludeSampleIcon, GetSampleName(sampleGroup.Item1, sampleGroup.Item2, plateNum), ConvertHtmlColourStringToColourName(sampleGroup.Item1.Colour)),
                matrices.Select(m => MatrixRowCols(m[row], m, showReplicates, false, null))));

            yield return new XElement("GroupTable",
                ReportElementHelpers.NewAttributeId("GroupTable"),
                ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                GetReplicateOrienatationSettings(results),
                results.HeaderRowHeight > 0 ? ReportElementHelpers.NewAttributeRowHeight(results.HeaderRowHeight) : null,
                header,
                rows);
        }
    }
}
