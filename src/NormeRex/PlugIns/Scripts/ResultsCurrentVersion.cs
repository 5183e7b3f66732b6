/*
 * Describes the current results version. The parameterless constructor marks it unavailable, while
 * the other stores a number and a non-null report. Both getters throw
 * PropertyNotAvailableException while the version is unavailable.
 */
using System;

namespace NormeRex.PlugIns.Scripts
{
  public class ResultsCurrentVersion : IResultsCurrentVersion
  {
    private readonly bool isAvailable;
    private readonly int _number;
    private readonly IReadOnlyReport _report;

    public ResultsCurrentVersion()
    {
      isAvailable = false;
    }

    public ResultsCurrentVersion(int number, IReadOnlyReport report)
    {
      isAvailable = true;
      _number = number;
      _report = report ?? throw new ArgumentNullException(nameof(report));
    }

    public bool IsAvailable => isAvailable;

    public int Number
    {
      get
      {
        return Validate(_number);
      }
    }
    public IReadOnlyReport Report
    {
      get
      {
        return Validate(_report);
      }
    }

    /// <summary>
    /// Both getters pass through this gate, so an unavailable instance never exposes its default
    /// values of 0 and null.
    /// </summary>
    private T Validate<T>(T value)
    {
      if (IsAvailable)
        return value;

      throw new PropertyNotAvailableException("The results version is not available until the protocol is calculated.");
    }
  }
}
