/*
 * A list of goodness measures that can be looked up by measure type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurveFits.Data
{
    public class GoodnessMeasures : List<GoodnessMeasure>
	{
        public GoodnessMeasures() { }

        public GoodnessMeasures(List<GoodnessMeasure> list)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }

	    /// <summary>
	    /// Returns the first entry of that type, or the default value when none matches.
	    /// </summary>
	    public GoodnessMeasure ByMeasure(GoodnessMeasureType type)
        {
            return this.FirstOrDefault( x => x.Type == type);
        }
	}
}
