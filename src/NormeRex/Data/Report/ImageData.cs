/*
 * Wraps one ReportImage as a report part on top of TableDataBase; null until assigned.
 */
namespace NormeRex.Data.Report
{
    public class ImageData : TableDataBase
    {
        private ReportImage _image;

        public ImageData()
        {
        }

        public ReportImage Image
        {
            get => _image;
            set => _image = value;
        }
    }
}
