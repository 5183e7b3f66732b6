using System;
using System.Collections.Generic;

namespace App
{
  internal partial class PmcMatrixParser
  {
    /// <summary>
    /// The tokens of a matrix's text: position labels, values, "-" for a missing value and the
    /// scan header, separated by spaces, tabs or line breaks.
    /// </summary>
    private static string[] EnumerateValues(string data)
    {
      return data.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }
  }
}
