/*
 * Distinguishes a frame laid out as a Grid from one laid out as a PositionList.
 */
namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
  public enum FrameType
  {
    Grid,
    PositionList
  }
}
