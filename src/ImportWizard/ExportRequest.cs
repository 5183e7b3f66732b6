/*
 * Carries the inputs for one export: the configuration with its name, the report file to convert,
 * and flags fixed at construction. Each strategy reads Configuration, ConfigName and
 * ReportFilePath from it.
 */
using NormeRex.ReportXmlConversion;
using NormeRex.Data.Xml;

namespace ImportWizard
{
    internal class ExportRequest
    {
        /// <summary>
        /// Only the first three arguments are required; by default certifying and notifications are
        /// on, TargetType is Invalid and the SAAM warning for PDF is off.
        /// </summary>
        public ExportRequest(ResultsExport configuration, string configName, string reportFilePath, bool canCertify = true, bool showNotifications = true, TargetType targetType = TargetType.Invalid, bool showConversionWarningSaamForPdf = false)
        {
            Configuration = configuration;
            ConfigName = configName;
            ReportFilePath = reportFilePath;
            CanCertify = canCertify;
            ShowNotifications = showNotifications;
            TargetType = targetType;
            ShowConversionWarningSaamForPdf = showConversionWarningSaamForPdf;
        }

        public ResultsExport Configuration { get; }

        public string ConfigName { get; }

        public string ReportFilePath { get; }

        public bool CanCertify { get; }

        public bool ShowNotifications { get; }

        public TargetType TargetType { get; }

        public bool ShowConversionWarningSaamForPdf { get; }
    }
}
