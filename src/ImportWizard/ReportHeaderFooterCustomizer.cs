/*
 * Rewrites a produced report file so that it carries the header and footer defined in the
 * package's report-extras file, with macros in their text expanded. Customize loads the report,
 * ApplyReportExtras loads the extras and the macros for the report-extras context, and then header
 * and footer are each handled in turn. Each one replaces the report's first element of that type,
 * or is appended when there is none. The report is then saved over its own path, and any exception
 * along the way is logged rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;

using Report = NormeRex.Data.Xml.Report;

namespace ImportWizard
{
    internal partial class ReportHeaderFooterCustomizer
    {
        #region Fields

        private readonly IAssayPackageContent _packageContent;
        private readonly IRootMacroSource _macroSource;
        private readonly ILog _log;

        #endregion
        #region Constructor

        public ReportHeaderFooterCustomizer(IAssayPackageContent packageContent, IRootMacroSource macroSource, ILog log)
        {
            _packageContent = packageContent ?? throw new ArgumentNullException(nameof(packageContent));
            _macroSource = macroSource ?? throw new ArgumentNullException(nameof(macroSource));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        #endregion
        #region Properties

        private IAssayPackageContent PackageContent => _packageContent;

        private IRootMacroSource MacroSource => _macroSource;

        private ILog Log => _log;

        private string ReportExtrasPath => PackageContent.Protocol.ReportExtrasPath;

        #endregion
        #region Methods

        public void Customize(string reportPath)
        {
            Log.Debug("Report customization has started.");

            if (!File.Exists(reportPath))
            {
                Log.Warn("No report was produced. Customization is canceled.");
                return;
            }

            try
            {
                var report = NormeRex.Data.ModelSerializer.DeserializeFile<Report>(reportPath);
                ApplyReportExtras(report);
                // This save runs even when ApplyReportExtras found no extras file, and then writes
                // the deserialized report back as it was loaded.
                NormeRex.Data.ModelSerializer.SerializeToFile(report, reportPath);
            }
            catch (Exception e)
            {
                Log.Error("Failed to apply Header/Footer settings to report file: " + reportPath, e);
            }
        }

        private void ApplyReportExtras(Report report)
        {
            if (!File.Exists(ReportExtrasPath))
                return;

            var extras = NormeRex.Data.ModelSerializer.DeserializeFile<Report>(ReportExtrasPath);
            var macros = MacroSource.GetMacros(NormeRex.Macro.Desktop.Utility.KnownMacroContexts.ReportExtras);
            // Header and footer are handled independently, so extras that define only a footer
            // still update the footer.
            ApplyReportExtra<ReportHeader>(extras, macros, report);
            ApplyReportExtra<ReportFooter>(extras, macros, report);
        }

        /// <summary>
        /// Takes the extras' first element of type T, with the macros in its text replaced, into the report. Extras
        /// without such an element leave the report as it is.
        /// </summary>
        private static void ApplyReportExtra<T>(Report extras, NormeRex.Macro.IMacroBundle macros, Report report) where T : BaseReportElement
        {
            var element = extras.Items?.OfType<T>().FirstOrDefault();
            if (element == null)
                return;

            // Each text line is expanded on its own. The expansion edits the element loaded from
            // the extras, and that same object is then placed into the report.
            if (element.Text != null)
                element.Text = element.Text.Select(text => NormeRex.Macro.MacroReplacementExtensions.Replace(macros, text)).ToArray();
            ReplaceOrAppendElement<T>(report, element);
        }

        private static void ReplaceOrAppendElement<T>(Report report, BaseReportElement element)
        {
            // When no element of type T exists yet, the array grows by one and the element goes
            // last; for example, three items become four, with the new one at index 3. A report
            // whose Items is null makes Any throw, and Customize logs that exception.
            if (!report.Items.Any(item => item is T))
            {
                var length = report.Items.Length + 1;
                var items = new BaseReportElement[length];
                report.Items.CopyTo(items, 0);
                items[length - 1] = element;
                report.Items = items;
            }
            else
            {
                // Only the first element of type T is replaced; any later ones stay as they are.
                var index = Array.FindIndex(report.Items, item => item is T);
                if (index > -1)
                    report.Items[index] = element;
            }
        }

        #endregion
    }
}
