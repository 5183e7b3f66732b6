/*
 * Collects position values into a list that also carries one numeric parameter and exposes both as
 * sample values. The items are copied in at construction and can still change through the
 * inherited list members, but the parameter is fixed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using NormeRex.Analysis.SampleTable;

namespace Generated
{
    /// <summary>
    /// A list of position values with an optional parameter.
    /// </summary>
    internal class PositionValueList : List<IPositionValue>, ISampleValues
    {
        /// <summary>
        /// The constructor always overwrites this initializer, and its own default argument is also
        /// NaN.
        /// </summary>
        private readonly double parameter = Double.NaN;

        public PositionValueList(IEnumerable<IPositionValue> values,
            double parameter = double.NaN)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            this.AddRange(values);

            this.parameter = parameter;
        }

        public double Parameter
        {
            get
            {
                return this.parameter;
            }
        }
    }
}
