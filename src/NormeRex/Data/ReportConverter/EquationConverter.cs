/*
 * Wraps a MathML string as one equation element whose content is the parsed XML's root element.
 * The float setting is copied only when present.
 */
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;
using System.Xml;

namespace NormeRex.Data.ReportConverter
{
    public class EquationConverter : ReportDataConverterBase<EquationData>
    {
        public EquationConverter(IUnityContainer container) : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(EquationData data)
        {
            var doc = new XmlDocument();
            // Malformed MathML makes LoadXml throw. Because Convert is an iterator, that happens
            // when the result is first enumerated.
            doc.LoadXml(data.MathMLString);
            var reportEquation = new ReportEquation
            {
                Id = data.Id,
                Any = doc.DocumentElement,
                SheetName = data.SheetName
            };

            if (data.Float != null)
            {
                reportEquation.Float = data.Float.Value;
                reportEquation.FloatSpecified = true;
            }

            yield return reportEquation;
        }
    }
}
