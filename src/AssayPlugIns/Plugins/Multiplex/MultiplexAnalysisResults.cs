/*
 * Holds the per-analyte multiplex results together with one concentration unit string for all of
 * them; the readonly fields keep the same list reference once the constructor assigns it.
 */
using System.Collections.Generic;
using NormeRex.PlugIns;
using AssayRun;
using AssayPlugIns.Utility.LinqExtensions;
using AssayPlugIns.ReportElements;

namespace AssayPlugIns.Plugins.Multiplex
{
    class MultiplexAnalysisResults
    {
        public readonly List<MultiplexAnalyisResultsForAnalyte> allAnalyteResults;
        public readonly string concUnits;
        public MultiplexAnalysisResults(List<MultiplexAnalyisResultsForAnalyte> allAnalyteResults, string concUnits)
        {
            this.allAnalyteResults = allAnalyteResults;
            this.concUnits = concUnits;
        }
    }
   

}
