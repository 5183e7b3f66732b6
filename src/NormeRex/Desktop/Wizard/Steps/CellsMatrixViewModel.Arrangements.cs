namespace NormeRex.Desktop.Wizard.Steps
{
    using System;
    using System.Linq;

    using NormeRex.Data.Xml;

    public partial class CellsMatrixViewModel
    {
        /// <summary>
        /// The layouts the cells of a matrix can be picked in: every content type the content factory builds, grid
        /// first (the layout selected at the start).
        /// </summary>
        private static MatrixContentType[] GetArrangements(Matrix matrix)
        {
            return Enum.GetValues(typeof(MatrixContentType)).Cast<MatrixContentType>().ToArray();
        }
    }
}
