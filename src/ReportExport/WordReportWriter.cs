/*
 * Collects report elements into a WordReportDefinition. Headers and footers are kept in their own
 * slots, and every other element gets its defaults applied and is appended in arrival order. When
 * the export completes, the template path and Word protection options are filled in.
 */
using NormeRex.Data.Xml;

#pragma warning disable 1591
namespace ReportExport
{
	internal class WordReportWriter : ReportExporterBase<WordReportDefinition>
	{
		public WordReportWriter(ReportExportSettings settings)
            : base(settings)
        {
        }

		protected override WordReportDefinition CreateTarget()
        {
            return new WordReportDefinition();
        }

		/// <summary>
		/// A later header or footer replaces one stored earlier, because each slot holds only one.
		/// </summary>
		protected override void WriteElement(WordReportDefinition reportProperties, BaseReportElement element)
        {
            ReportHeader reportHeader = ReportHeaderCast.As(element);
            ReportFooter reportFooter;
            
            if (reportHeader != null)
            {
                reportProperties.ReportHeader = reportHeader;
                return;
            }

            if ((reportFooter = ReportFooterCast.As(element)) != null)
            {
                reportProperties.ReportFooter = reportFooter;
                return;
            }

            // Defaults are applied before the element is stored, so the stored element already
            // carries them.
            ReportDefaults2.ApplyElementDefaults(element);
            reportProperties.Elements.Add(element);
        }

		protected override void OnExportCompleted(WordReportDefinition exportDocument)
        {
            exportDocument.WordTemplate = PrepareTemplateDocx();

            exportDocument.WordProtectionSettings = new ProtectionOptions
            {
                ProtectSpecified = ExportReport.ProtectWordSpecified,
                Protect = ExportReport.ProtectWord,
                ProtectionPassword = ExportReport.WordProtectionPassword
            };
        }

		/// <summary>
		/// A template path in the export settings wins over the report's own template. When neither
		/// is set, null is returned.
		/// </summary>
		private string PrepareTemplateDocx()
        {
            if (!string.IsNullOrEmpty(ExportSettings.TemplateFileDocxPath))
            {
                return ExportSettings.TemplateFileDocxPath;
            }

            if (!string.IsNullOrEmpty(ExportReport.WordTemplate))
            {
                return ExportReport.WordTemplate;
            }
            
            return null;
		}
	}
}
