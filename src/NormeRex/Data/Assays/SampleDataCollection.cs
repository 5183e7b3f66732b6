/*
 * Holds a flat array of values and pairs them by position with the entries of a SampleSchema, so
 * callers can look up the value for a sample. SetData always rebuilds the pairing, while SetSchema
 * rebuilds it only when the map is empty.
 */
using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Assays
{
    public class SampleDataCollection
    {
        private string[] _data;
        private SampleSchema _schema;
        private readonly Dictionary<ISampleInfo, string> _map = new Dictionary<ISampleInfo, string>();

        public string[] Values
        {
            get => _data;
            private set => _data = value;
        }

        /// <summary>
        /// Returns null for a sample that is not mapped. Lookup depends on how ISampleInfo compares
        /// as a dictionary key.
        /// </summary>
        public string this[ISampleInfo sample] =>
            HasMap && SampleMap.ContainsKey(sample) ? SampleMap[sample] : null;

        private Dictionary<ISampleInfo, string> SampleMap => _map;
        private SampleSchema Schema => _schema;

        private bool HasMap => SampleMap.Any();

        public void SetSchema(SampleSchema schema)
        {
            _schema = schema;
            // A non-empty map is kept even when the new schema differs.
            if (!HasMap) RebuildMap();
        }

        public void SetData(string[] values = null)
        {
            _data = values;
            RebuildMap();
        }

        private void RebuildMap()
        {
            SampleMap.Clear();
            if (Schema == null || Values == null) return;

            int index = 0;
            foreach (var sample in Schema)
            {
                // With 5 entries and 3 values, only the first 3 entries are mapped. Values beyond
                // the schema stay in Values but are never mapped.
                if (Values.Length > index) SampleMap[sample] = Values[index];
                index++;
            }
        }
    }
}
