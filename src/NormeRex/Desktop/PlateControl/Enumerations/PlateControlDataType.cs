/*
 * Kinds of data a plate control holds: numeric, text, lists.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum PlateControlDataType
    {
        Numeric, Textual, XYList, XYZList
    }
}
