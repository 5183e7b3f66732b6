/*
 * Describes the samples as an ordered list of runs, each run being a type id with a count. Each
 * run continues the numbering of its type from the counts appended before it. Enumeration expands
 * the runs into SampleInfo(type, number): Append(1,2), Append(2,1), Append(1,3) yields (1,1),
 * (1,2), (2,1), (1,3), (1,4), (1,5).
 */
using System.Collections.Generic;
using System.Linq;
using App.SampleTables;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Assays { public class SampleSchema : IEnumerable<ISampleInfo>
{
    private readonly Dictionary<int, int> _typeCounts = new Dictionary<int, int>();

    public SampleSchema() { }

    /// <summary>
    /// A type is counted only once Append accepts a run for it, so this is true exactly when every
    /// run shares one type id.
    /// </summary>
    public bool IsSingleType => _typeCounts.Count == 1;

    private readonly List<SampleTypeRun> _typeSchemas = new List<SampleTypeRun>();

    /// <summary>
    /// True when no run has been appended, because Append drops counts below 1.
    /// </summary>
    public bool IsEmpty => _typeSchemas.Sum(s => s.Count) == 0;

    public void Append(int typeId, int count)
    {
        // A count of zero or less adds neither a run nor a type entry.
        if (count < 1) return;

        _typeSchemas.Add(new SampleTypeRun(
            typeId: typeId,
            start: currentTypeCount(typeId) + 1,
            count: count
        ));

        incrementTypeCounts(typeId, count);
    }

    private void incrementTypeCounts(int typeId, int count)
    {
        _typeCounts[typeId] = currentTypeCount(typeId) + count;
    }

    private int currentTypeCount(int typeId)
    {
        if (!_typeCounts.ContainsKey(typeId))
        {
            // Registers the type with a count of zero, so its first run starts at 1.
            _typeCounts[typeId] = 0;
        }

        return _typeCounts[typeId];
    }

    public IEnumerator<ISampleInfo> GetEnumerator()
    {
        foreach (var typeSchema in _typeSchemas)
        {
            int typeId = typeSchema.TypeId;
            int anchor = typeSchema.Start;

            for (int offset = 0; offset < typeSchema.Count; offset++)
            {
                // The numbering continues across separate runs of the same type, so the pair of
                // type and number stays unique.
                int runningCount = anchor + offset;
                yield return new SampleInfo(typeId, runningCount);
            }
        }
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}}
namespace App.SampleTables
{
    internal class SampleTypeRun
    {
        private readonly int _typeId;
        private readonly int _start;
        private readonly int _count;

        public SampleTypeRun(int typeId, int start, int count)
        {
            _typeId = typeId;
            _start = start;
            _count = count;
        }

        public int TypeId => _typeId;
        public int Start => _start;
        public int Count => _count;
    }
}
