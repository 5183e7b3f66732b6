/*
 * Supplies a sample-table builder that gives every sample the same name, the constant "1",
 * whatever sample information is passed in.
 */
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;

namespace App.SampleTables
{
    internal class SingleGroupTableBuilder : SampleTableBuilderBase
    {
        private const string Value = "1";

        public SingleGroupTableBuilder(ParamTableDetails paramTableDetail) : base(paramTableDetail)
        {
        }

        protected override string GetSampleName(ISampleInfo sampleInfo)
        {
            return Value;
        }
    }
}
