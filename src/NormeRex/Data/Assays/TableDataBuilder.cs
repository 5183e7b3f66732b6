/*
 * Hands each table build to an ISampleDataBuilder cached by table Id. Sample-ids tables get a
 * single-type builder and all others a single-group builder.
 */
using System.Collections.Generic;
using App.SampleTables;

namespace NormeRex.Data.Assays
{
	public class TableDataBuilder
    {
        private readonly Dictionary<string, ISampleDataBuilder> builders = new Dictionary<string, ISampleDataBuilder>();

        public TableDataBuilder()
        {
        }

        public SampleTableData Build(ISampleDataContext context, Data.ParamTableDetails details, string[] currentValues = null)
        {
            return Resolve(details).Build(context, currentValues);
        }

        private ISampleDataBuilder Resolve(Data.ParamTableDetails ttd)
        {
            string id = ttd.Id;
            // The first details seen for an Id decide its builder; later details with that Id
            // reuse it even if their IsSampleIds differs.
            if (!builders.ContainsKey(id))
            {
                builders[id] = Create(ttd);
            }
            return builders[id];
        }

        private ISampleDataBuilder Create(Data.ParamTableDetails ttd)
        {
            if (ttd.IsSampleIds)
            {
                return new SingleTypeSampleTableBuilder(ttd);
            }
            return new SingleGroupTableBuilder(ttd);
        }
    }
}
