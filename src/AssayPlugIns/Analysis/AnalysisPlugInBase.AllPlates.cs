using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayRun;

namespace AssayPlugIns.Analysis
{
    // What the ParallelLine plug-in calls on the base.
    public abstract partial class AnalysisPlugInBase
    {
        /// <summary>
        /// The layout's width and height, when the assay gives none (the Layouts element's attributes absent, read
        /// as 0): taken from the first plate's count of wells, on a plate of 3 columns to 2 rows (96: 12 x 8, 384: 24 x 16).
        /// </summary>
        protected void UpdateLayoutDimensionsIfNeeded()
        {
            if (LayoutWidth > 0 && LayoutHeight > 0)
                return;
            var numWells = LayoutListPlatePositionsOriginal.Count > 0 ? LayoutListPlatePositionsOriginal[0].Positions.Count : 0;
            var height = (int)System.Math.Round(System.Math.Sqrt(numWells * 2 / 3.0));
            if (height > 0 && height * height * 3 == numWells * 2)
            {
                LayoutHeight = height;
                LayoutWidth = numWells / height;
            }
        }

        /// <summary>
        /// The group tables of the samples of the types given, one a plate (the results given a plate, in plate order).
        /// </summary>
        protected IEnumerable<XElement> CreateResultsGroupTableForAllSamplesAllPlates(ReportResults[] results, List<int> typesToInclude)
        {
            return results.SelectMany((resultsForPlate, plateNum) => CreateResultsGroupTableForAllSamples(resultsForPlate, plateNum, typesToInclude)).ToList();
        }
    }
}
