using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;

namespace App.SampleTables
{
    internal class SingleTypeSampleTableBuilder : SampleTableBuilderBase
    {
        public SingleTypeSampleTableBuilder(ParamTableDetails details)
            : base(details) { }

        /// <summary>
        /// Relies on the schema Build has just built from the context; with several types it
        /// returns null and Build continues with no values.
        /// </summary>
        protected override string[] CreateDefaultValues()
        {
            if (Schema?.IsSingleType != true) return null;
            return base.CreateDefaultValues();
        }

        /// <summary>
        /// Every name comes from the layout, so ActiveLayout must be set by Build before this is
        /// called.
        /// </summary>
        protected override string GetSampleName(ISampleInfo sample)
        {
            return ActiveLayout.SampleName(sample);
        }
    }
}
