/*
 * Records the plate name and rejects any file whose lines name more than one plate.
 */
using NormeRex.Data.Import;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
  internal class PlateNameDataModel : MetaDataModel
  {
    public PlateNameDataModel(string name, int columnZIndex) : base(name, columnZIndex)
    {
    }

    public override void ReadValue(string[] line)
    {
      var value = line[ColumnZIndex];

      if (string.IsNullOrEmpty(Value))
        Value = value;

      // Every line is checked, not only the first: "P1" followed by "P1" passes, but a later "P2"
      // differs from the stored value and raises the import message exception.
      if (Value.Equals(value))
        return;

      throw new CustomImportMessageException("This INTELLIFLEX CSV file contains multiplex data for multiple plates. Analysis of multiple plate multiplex data is not available with the currently installed software version. Please contact support@labsoftware.example for latest information and availability of this feature.");
    }
  }
}
