using System;

namespace App.Certification
{
  /// <summary>
  /// An attribute taking a single string parameter.
  /// </summary>
  class AssemblyInfoAttribute : System.Attribute
  {
    /// <summary>
    /// The constructor.
    /// </summary>
    /// <param name="str">The parameter</param>
    // ReSharper disable once UnusedParameter.Local
    public AssemblyInfoAttribute(string str)
    {
    }
  }

} // END namespace App.Certification
