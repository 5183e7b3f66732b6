#region using

using System.Windows.Media;

#endregion

namespace NormeRex.Data.Helpers
{
  /// <summary>
  /// Represents all of the NormeRexMeasurements constants
  /// </summary>
  public static class NormeRexMeasurementsConstants
  {
    //INTEGERS

    /// <summary>
    /// 0
    /// </summary>
    public const int SampleIdsTransNum = 0;
    /// <summary>
    /// 5
    /// </summary>
    public const int UnknownSampleId = 5;
    //SYSTEM.WINDOWS.MEDIA.COLOR
    /// <summary>
    /// Colors.White
    /// </summary>
    public static readonly Color DefaultPlatePositionInnerColor = Colors.White;
  }
}
