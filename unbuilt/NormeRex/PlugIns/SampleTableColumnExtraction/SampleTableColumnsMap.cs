/*
 * Maps string keys to read-only lists of sample table columns, adding nothing to Dictionary.
 */
using NormeRex.Data;
using System.Collections.Generic;

namespace NormeRex.PlugIns.SampleTableColumnExtraction
{
    public class SampleTableColumnsMap : Dictionary<string, IReadOnlyList<SampleTableColumn>>
    {
        public SampleTableColumnsMap()
        { }
    }
}
