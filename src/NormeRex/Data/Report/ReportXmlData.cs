/*
 * Runtime-generated element whose error text puts Id and ErrorMessage in braces, e.g. {5 -
 * ReportXml is invalid: msg}.
 */
namespace NormeRex.Data.Report
{
    public class ReportXmlData : RuntimeGeneratedElementBase
    {
        public ReportXmlData()
        {
        }

        protected override string GetErrorMessage()
        {
            return $"{{{Id} - ReportXml is invalid: {ErrorMessage}}}";
        }
    }
}
