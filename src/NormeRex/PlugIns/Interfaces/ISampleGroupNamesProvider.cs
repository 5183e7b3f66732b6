/*
 * Supplies the sample names of a sample group.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces
{
    public interface ISampleGroupNamesProvider {
        IEnumerable<string> SampleNames { get; }
    }
}
