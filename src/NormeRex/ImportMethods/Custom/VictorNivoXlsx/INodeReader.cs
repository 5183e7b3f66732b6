/*
 * Tests whether a row matches, then tries parsing it into a NodeBase.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal interface INodeReader
    {
        bool IsMatch(int row);
        bool TryParse(int row, out NodeBase node);
    }
}
