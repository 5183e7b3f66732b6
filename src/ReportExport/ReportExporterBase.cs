/*
 * Runs a fixed export sequence for a report. Export validates the report's elements, asks the
 * subclass for a new target, and loads the report's font and watermark settings into it. It then
 * passes each report item to the subclass's WriteElement in order and finally calls the completion
 * hook. The same settings object is shared by every step through ExportSettings.
 */
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal abstract class ReportExporterBase<TTarget> where TTarget : WatermarkSettingsBase
    {
        private readonly ReportExportSettings exportSettings;

        protected ReportExporterBase(ReportExportSettings exportSettings)
        {
            this.exportSettings = exportSettings;
        }

        protected abstract TTarget CreateTarget();

        protected abstract void WriteElement(TTarget target, BaseReportElement element);

        protected ReportExportSettings ExportSettings
        {
            get { return exportSettings; }
        }

        protected Report ExportReport
        {
            get { return ExportSettings.Report; }
        }

        /// <summary>
        /// The target is returned after the completion hook has run, with all items written.
        /// </summary>
        public TTarget Export()
        {
            // Validation runs before any target is created or loaded.
            ReportHelpers.ValidateReportElements(ExportReport);
            TTarget target = CreateTarget();
            // Report-level settings are loaded before any element is written, so WriteElement can
            // read the effective font and watermark values.
            target.LoadFrom(ExportSettings.Report);
            WriteElements(target);
            OnExportCompleted(target);
            return target;
        }

        private void WriteElements(TTarget target)
        {
            // If the report has no Items collection, nothing is written, but the loaded target
            // still reaches OnExportCompleted and is returned.
            if (ExportReport.Items == null) return;

            foreach (BaseReportElement element in ExportReport.Items)
            {
                WriteElement(target, element);
            }
        }

        /// <summary>
        /// Does nothing by default. Subclasses override it to finish the target after all elements
        /// are written.
        /// </summary>
        protected virtual void OnExportCompleted(TTarget target)
        {
        }
    }
}
