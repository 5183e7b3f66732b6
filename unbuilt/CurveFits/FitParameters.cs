/*
 * A list of FitParameter entries: the list constructor stores a copy sorted by Parameter, and
 * ByParameter looks up an entry by that name.
 */
using System.Collections.Generic;
using System.Linq;

namespace CurveFits
{
    public class FitParameters : List<FitParameter>
    {
        public FitParameters()
        {
        }

        public FitParameters(List<FitParameter> list)
        {
            // Calls the private Add(List) overload; OrderBy is a stable sort, so entries with
            // duplicate names keep their input order.
            Add(list.OrderBy(f => f.Parameter).ToList());
        }

        private void Add(List<FitParameter> list)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }

        public FitParameter ByParameter(string parameter)
        {
            // Returns the first match, or null when no entry has that name.
            return this.FirstOrDefault(x => x.Parameter == parameter);
        }
    }
}
