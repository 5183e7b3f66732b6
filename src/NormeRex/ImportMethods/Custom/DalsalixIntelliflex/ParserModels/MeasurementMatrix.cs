/*
 * One named column of numeric readings, where GetMatrix places Values[i] at the i-th plate
 * position.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels
{
  internal class MeasurementMatrix
  {
    public MeasurementMatrix(string name, IReadOnlyList<double> values)
    {
      Name = name;
      Values = values;
    }

    public string Name { get; }
    public IReadOnlyList<double> Values { get; }
  }
}
