/*
 * Contract for a factory whose Create returns a sequence of report item generators.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Core.Generators.GeneratorBases;

namespace NormeRex.Analysis.Core.Generators
{
    public interface IReportGeneratorFactory
    {
        IEnumerable<ReportItemGeneratorBase> Create();
    }
}
