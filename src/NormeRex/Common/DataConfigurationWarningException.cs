using System;

namespace NormeRex.Common
{
  /// <summary>
  /// Represents a warning condition that occurs when a data configuration has been created externally.
  /// </summary>
  /// <seealso cref="System.Exception" />
  public class DataConfigurationWarningException : Exception
  {
    /// <summary>
    /// The message should tell the user what was found, since that is all the exception holds.
    /// </summary>
    public DataConfigurationWarningException(string message)
      : base(message)
    { }
  }
}
