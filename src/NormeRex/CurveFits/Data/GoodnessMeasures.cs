using System.Collections.Generic;
using System.Linq;

namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// List of goodness of fit measures.
    /// </summary>
    public class GoodnessMeasures : List<GoodnessMeasure>
    {
        public GoodnessMeasures()
        { }

        /// <summary>
        /// Every measure, each NaN: the measures of a fit whose statistics could not be computed.
        /// </summary>
        public static GoodnessMeasures NaN =>
            new GoodnessMeasures(System.Enum.GetValues(typeof(GoodnessMeasureType)).Cast<GoodnessMeasureType>()
                .Select(type => new GoodnessMeasure(type, double.NaN)).ToList());

        /// <summary>
        /// Copies the items into this list, so later changes to the passed list do not affect this
        /// one; a null list throws.
        /// </summary>
        public GoodnessMeasures(List<GoodnessMeasure> list)
        {
            foreach (GoodnessMeasure m in list)
            {
                Add(m);
            }
        }

        /// <summary>
        /// Find a goodness of fit measure by its type.
        /// </summary>
        /// <param name="type">type of measure to find</param>
        /// <returns>calculated measure or null</returns>
        public GoodnessMeasure ByMeasure(GoodnessMeasureType type)
        {
            // With more than one measure of the same type only the first one added is returned.
            return this.FirstOrDefault(x => x.Type == type);
        }
    }
}
