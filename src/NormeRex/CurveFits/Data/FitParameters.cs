using System.Collections.Generic;
using System.Linq;

namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// List of fit parameters.
    /// </summary>
    public class FitParameters : List<FitParameter>
    {
        public FitParameters()
        { }

        public FitParameters(IEnumerable<FitParameter> list) :
            base(list)
        { }

        /// <summary>
        /// Find a fit parameter by its name.
        /// </summary>
        /// <param name="parameter">parameter name as string</param>
        /// <returns>parameter or null if there is no match</returns>
        public FitParameter ByParameter(string parameter)
        {
            // Matching is case-sensitive and exact; with duplicate names only the first one added
            // is returned.
            return this.FirstOrDefault(x => x.Parameter == parameter);
        }
    }
}
