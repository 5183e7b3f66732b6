/*
 * Checks and converts cell text per DataPointReference: ToVisual gives the display form and ToData
 * gives the stored form.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting
{
  public interface ICellValidatorFormatter
  {
    bool Validate(DataPointReference address, string value);
    string ToVisual(DataPointReference address, string value);
    string ToData(DataPointReference address, string value);
  }
}
