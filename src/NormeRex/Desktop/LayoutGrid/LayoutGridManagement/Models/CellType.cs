/*
 * Classifies a grid cell as a Header, a Value or a KineticDataTemplate.
 */
namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
  public enum CellType
  {
    Header,
    Value,
    KineticDataTemplate
  }
}
