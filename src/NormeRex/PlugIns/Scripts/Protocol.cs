using System;

namespace NormeRex.PlugIns.Scripts
{
  /// <summary>
  /// Serializable so the folder path can be copied across the script boundary by value.
  /// </summary>
  [Serializable]
  public class Protocol : IProtocol
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Protocol"/> class.
    /// </summary>
    /// <param name="contentFolder">Protocol content folder path.</param>
    public Protocol(string contentFolder)
    {
      ContentFolder = contentFolder;
    }

    /// <summary>
    /// Protocol content folder path.
    /// </summary>
    public string ContentFolder { get; }
  }
}
