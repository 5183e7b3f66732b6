using System;
using System.Linq;
using NormeRex.Data.Helpers;

namespace App.SampleTables
{
    internal abstract partial class SampleTableBuilderBase
    {
        /// <summary>
        /// A table built per container (the sample-ids rule) has one column for each container;
        /// any other table holds its values in one column.
        /// </summary>
        private int collectionColumnCount()
        {
            return Details.Rule == SampleTypeRule.SampleIds ? ContainerCount : 1;
        }

        /// <summary>
        /// The index of the first sample with no entered value: the entered values pair with the
        /// schema's first samples, so this is their count, at most the schema's size.
        /// </summary>
        private int currentSampleIndex()
        {
            var entered = DataCollection.Values?.Length ?? 0;
            return Schema == null ? entered : Math.Min(entered, Schema.Count());
        }
    }
}
