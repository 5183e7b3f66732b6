using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces
{
    public interface IAnalysisAdvice
    {
        List<IAnalysisTip> Advice { get; set; }
        /// <summary>
        /// Settable independently of Advice; nothing here ties it to the list's contents.
        /// </summary>
        bool AnyAdvice { get; set; }

        /// <summary>
        /// The dilution factor a sample group of the plate, as entered in the run's dilution factors
        /// table (transform transNumDilutionFactors); "" for groups of other types (AnalysisPlugInBase).
        /// </summary>
        IEnumerable<string> GetTableDataForDilutionFactors(int plateNum, int transNumDilutionFactors, int sampleTypeWithDilutionFactors, List<int> typesToInclude);

        /// <summary>
        /// The dilution ratios of each multi-dilution group's positions, null for other groups.
        /// </summary>
        IEnumerable<IEnumerable<string>> GetMultiDilutionPositionsArray(List<int> typesToIncludeInReport, AssayRun.ReportResults results, int plateNum);
    }
}
