namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Kind of sheet found in the exported workbook.
    /// </summary>
    internal enum WorksheetType
    {
        Plate,
        Well,
        Parameters
    }
}
