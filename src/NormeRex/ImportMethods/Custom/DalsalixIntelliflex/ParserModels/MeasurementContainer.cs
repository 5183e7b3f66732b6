/*
 * Groups one analyte's measurement matrices. AnalyteIndex is later matched against the analyte
 * names to choose the container id.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels
{
  internal class MeasurementContainer
  {
    public MeasurementContainer(int analyteIndex, IEnumerable<MeasurementMatrix> matrices)
    {
      AnalyteIndex = analyteIndex;
      Matrices = matrices;
    }

    public int AnalyteIndex { get; }
    public IEnumerable<MeasurementMatrix> Matrices { get; }
  }
}
