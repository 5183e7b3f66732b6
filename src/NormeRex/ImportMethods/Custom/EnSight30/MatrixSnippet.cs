/*
 * Settable property bag for one snippet: a name, flags for field and XYZ data, reading parameters,
 * a barcode, a calculation name and position width and height, with no behaviour.
 */
namespace NormeRex.ImportMethods.Custom.EnSight30
{
    class MatrixSnippet
    {
        public string Name { get; set; }
        public bool IsFieldData { get; set; }
        public bool IsXYZ { get; set; }
        public ReadingParameters ReadingParameters { get; set; }
        public string BarCode { get; set; }
        public string CalculationName { get; set; }
        public int PositionWidth { get; set; }
        public int PositionHeight { get; set; }
    }
}
