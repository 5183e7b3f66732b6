/*
 * Formatting choice for a string matrix: none, expression or numeric.
 */
namespace NormeRex.Desktop.LayoutGrid
{
  public enum StringMatrixFormattingType
  {
    None,
    Expression,
    Numeric
  }
}
