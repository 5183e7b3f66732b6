using System.Collections.Generic;
using System.Linq;

namespace AssayRun
{
    // What the Quantitative plug-ins (QuantitativeBase.cs, QuantitativeMulti.cs) read and set of the results.
    public partial class ReportResults
    {
        /// <summary>
        /// The matrix of the title given (the first of them).
        /// </summary>
        public Matrix this[string title] => this.Matrices.First(m => m.Title == title);

        /// <summary>
        /// The concentrations come from a curve fitted to the standards of several plates.
        /// </summary>
        public bool CurveFitUsesStandardsAcrossContainers { get; set; }

        /// <summary>
        /// The standard types whose curve is fitted across plates.
        /// </summary>
        public List<int> StandardTypesUsedAcrossPlates { get; set; }
    }
}
