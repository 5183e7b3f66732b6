using System;
using System.Collections.Generic;

namespace NormeRex.Data.MatrixTransform
{
  /// <summary>
  /// A vector variable to use in any transformations
  /// </summary>
  public class VectorVariable
  {
    private readonly string _name;
    private readonly IEnumerable<double> _value;

    public VectorVariable(string name, IEnumerable<double> value)
    {
      _name = name;
      // The name may be null; only the values are required.
      _value = value ?? throw new ArgumentNullException("value");
    }

    /// <summary>
    /// name of the variable
    /// </summary>
    public string Name
    {
      get { return _name; }
    }

    /// <summary>
    /// value of the variable
    /// </summary>
    public IEnumerable<double> Value
    {
      get { return _value; }
    }
  }
}
