using System;

namespace NormeRex.Desktop.Shared.RCL
{
  /// <summary>
  /// Desktop release information.
  /// </summary>
  public static class ReleaseVersion
  {
    /// <summary>
    /// Release date.
    /// </summary>
    public static readonly DateTime ReleaseDate = new DateTime(2024, 06, 27);
  }
}
