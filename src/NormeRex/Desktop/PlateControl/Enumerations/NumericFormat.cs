/*
 * Choices of how numeric values are formatted for display.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum NumericFormat
    {
        Auto, Integer, SigFigs, FixedWidth, DecimalPlaces
    }
}
