/*
 * Pairs the shared measurement enumerator with ResultsFileReader through the base provider, and
 * reports ".assay-results" as its file extension.
 */
using NormeRex.QualityControl;
namespace NormeRex.Desktop.QualityControl
{
    public class ResultsFilesProvider : TypedQualityFilesProvider
    {
        public ResultsFilesProvider(IQualityMeasurementEnumerator enumerator,
            ResultsFileReader reader) : base(enumerator, reader)
        {
        }

        protected override string GetExtension()
        {
            return ".assay-results";
        }
    }
}
