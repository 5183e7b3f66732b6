/*
 * Chooses between grid and list display for the layout grid.
 */
namespace NormeRex.Desktop.LayoutGrid
{
  public enum LayoutGridMode
  {
    Grid,
    List
  }
}
