/*
 * Contract for producing a text label from a given matrix.
 */
using NormeRex.Data.Pmc;

namespace App
{
    internal interface IMatrixLabeler
    {
        string GetLabel(IMatrix matrix);
    }
}
