using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AssayPlugIns.Analysis
{
    // The flag information of an analysis control, which the fit plug-ins (MantaFitPlugInBase, PercentageGrowthInhibition,
    // AntibodyTiters, ParallelLine) write beside their chart.
    public abstract partial class AnalysisPlugInBase
    {
        /// <summary>
        /// The flagged positions (zero-based) with their well ids (A1, ...): a Flag element each.
        /// </summary>
        protected static XElement CreateFlagInfoElement(int[] positions, IEnumerable<string> positionIds)
        {
            return new XElement("FlagInfo",
                positions.Zip(positionIds, (position, id) => new XElement("Flag",
                    new XAttribute("Position", position), new XAttribute("Id", id))));
        }
    }
}
