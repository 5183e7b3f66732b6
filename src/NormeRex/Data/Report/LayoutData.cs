/*
 * Table data that adds a bitmap source and a vector source.
 */
namespace NormeRex.Data.Report
{
    public class LayoutData : TableDataBase
    {
        public string SourceBitmap { get; set; }
        public string SourceVector { get; set; }
    }
}
