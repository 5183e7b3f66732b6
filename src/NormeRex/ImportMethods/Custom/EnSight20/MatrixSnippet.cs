/*
 * Groups one matrix's name, field-data flag, reading parameters, barcode and calculation name for
 * the results read for it.
 */
namespace NormeRex.ImportMethods.Custom.EnSight20
{
    internal class MatrixSnippet
    {
        public string Name { get; set; }
        public bool IsFieldData { get; set; }
        public ReadingParameters ReadingParameters { get; set; }
        public string BarCode { get; set; }
        public string CalculationName { get; set; }
    }
}
