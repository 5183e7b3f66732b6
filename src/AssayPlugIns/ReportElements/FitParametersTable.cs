/*
 * Renders a fit's coefficients followed by its goodness-of-fit measures as a two-column table of
 * name and value, each rounded to four significant figures.
 */
using System.Linq;
using System.Xml.Linq;
using AssayRun;

namespace AssayPlugIns.ReportElements
{
    public static class FitParametersTable
    {
        public static XElement CreateFitParametersTable(XNamespace xNamespaceExr, AssayPlugIns.Analysis.MantaFit mantaFit, string targetSheetName = "", string id = "FitParametersTable", XAttribute attribute = null)
        {
            var parametersList = mantaFit.GetCoeffs().Select(coeff=>new{Name=coeff.Item1, Value=NumberFormattingHelpers.SignificantFigures(coeff.Item2,4)})
                .Union(mantaFit.GetMeasuresOfGoodnessOfFit().Select(measures => new { Name = measures.Item1, Value = NumberFormattingHelpers.SignificantFigures(measures.Item2,4) })).ToArray();

            // Each column's width is its longest text plus one character; Max throws if the fit
            // has no coefficients and no measures.
            var maxCharsInName = parametersList.Max(x=>x.Name.Length)+1;
            var maxCharsInValue = parametersList.Max(x => x.Value.Length) + 1;
            var rowCount = 0;

            return new XElement("GroupTable",
                ReportElementHelpers.NewAttributeId(id),
                ReportElementHelpers.NewAttributeFloat(true),
                ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                attribute,
                parametersList.Select(row => new XElement("Row",
                    new XElement("Col", row.Name, rowCount == 0 ? ReportElementHelpers.NewAttributeColumnWidth(maxCharsInName):null),
                    new XElement("Col", row.Value, rowCount++ == 0 ? ReportElementHelpers.NewAttributeColumnWidth(maxCharsInValue):null)
                ))

            );
        }
    }
}
