using System.Collections.Concurrent;
using NormeRex.Data.Helpers;
using Persistence = NormeRex.Data.Persistence;
using Series = NormeRex.Data.Series;
using Xml = NormeRex.Data.Xml;

namespace NormeRex.Data.Assays
{
	/// <summary>
	/// Holds one parameter table's values, name and color. The values array is kept as passed and
	/// is not copied.
	/// </summary>
	public class SampleTableData
    {
        private readonly string[] values;
        private readonly string name;
        private readonly string color;

        internal SampleTableData(string[] values, string name, string color)
        {
            this.values = values;
            this.name = name;
            this.color = color;
        }

        public string[] Values { get => values; }

        public string Name { get => name; }

        public string Color { get => color; }

        /// <summary>
        /// The values in the schema's order, with how many columns they fill and the index of the
        /// sample to go on from; no name or color.
        /// </summary>
        internal SampleTableData(string[] orderedValues, int columnCount, int sampleIndex) : this(orderedValues, null, null)
        {
            ColumnCount = columnCount;
            SampleIndex = sampleIndex;
        }

        public int ColumnCount { get; }

        public int SampleIndex { get; }
    }
}
