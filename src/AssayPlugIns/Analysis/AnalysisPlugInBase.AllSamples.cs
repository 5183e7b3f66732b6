using System.Collections.Generic;
using System.Xml.Linq;
using AssayRun;

namespace AssayPlugIns.Analysis
{
    // The group table of the samples of the types given, which the plug-ins PercentageGrowthInhibition, AntibodyTiters and
    // Sirt3 write at the end of their report, built over the base's group table.
    public abstract partial class AnalysisPlugInBase
    {
        /// <summary>
        /// The report's group table of the plate's samples of the types given (each group's replicates and average in
        /// each matrix of the results, the raw readings' %CV to 3 significant figures), on the sheet given.
        /// </summary>
        protected IEnumerable<XElement> CreateResultsGroupTableForAllSamples(ReportResults results, int plateNum, List<int> typesToInclude, string targetSheetName = "")
        {
            return CreateResultsGroupTable(results, plateNum, NumberFormattingOptions.SigFigs(3), targetSheetName, null, typesToInclude);
        }
    }
}
