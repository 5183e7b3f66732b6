/*
 * Builds a PresentationOptions from export settings: each report element passed to WriteElement
 * gets its defaults applied and is added to the options, then the report-level template, modify
 * password and shape lock values are copied over.
 */
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class PresentationOptionsLoader : ReportExporterBase<PresentationOptions>
    {
        public PresentationOptionsLoader(ReportExportSettings settings) : base (settings)
        {
        }

        protected override PresentationOptions CreateTarget()
        {
            return new PresentationOptions();
        }

        protected override void WriteElement(PresentationOptions target, BaseReportElement element)
        {
            ReportDefaults2.ApplyElementDefaults(element);
            target.Elements.Add(element);
        }

        protected override void OnExportCompleted(PresentationOptions target)
        {
            var options = target;
            // Template and password are copied only when non-empty, so an empty value leaves the
            // property unchanged.
            if (!string.IsNullOrEmpty(ExportReport.SlidesTemplate))
            {
                options.SlidesTemplate = ExportReport.SlidesTemplate;
            }

            if (!string.IsNullOrEmpty(ExportReport.ModifyPassword))
            {
                options.ModifyPassword = ExportReport.ModifyPassword;
            }

            // ShapeLock becomes true only when it was specified and set to true; an unspecified
            // value counts as false.
            options.ShapeLock = ExportReport.ShapeLockSpecified && ExportReport.ShapeLock;
            options.LoadFrom(ExportReport);
        }
    }
}
