/*
 * Signature for a boolean test applied to one row index.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal delegate bool EndCondition(int row);
}
