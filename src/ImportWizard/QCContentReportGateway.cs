/*
 * Keeps the report inclusion choice as a flag inside the QC settings object, so it is saved and
 * read along with the settings.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace ImportWizard
{
    internal class QCContentReportGateway : ProtocolQCGatewayBase
    {
        #region Constructors

        public QCContentReportGateway(IDependencyContainer container)
            : base(container)
        {
        }

        #endregion

        #region Overrides of ProtocolQCGatewayBase

        public override bool IsIncludedToReport()
        {
            // Reads the stored settings through Get, not any cached value.
            return Get().AddQCContentToReport;
        }

        public override void Set(QualityControl qualityControl, bool includeToReport = false)
        {
            // The flag is set on the caller's object before the base write, so it is saved in the
            // same write and covered by the same audit entry.
            qualityControl.AddQCContentToReport = includeToReport;
            base.Set(qualityControl, includeToReport);
        }

        #endregion
    }
}
