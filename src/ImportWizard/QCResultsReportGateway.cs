/*
 * Keeps report inclusion outside the QC settings, as a QCResultsReport that is added to or removed
 * from the matrix transform analysis editor. Settings writes and removals still go through the
 * base class and its audit entries.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace ImportWizard
{
    internal class QCResultsReportGateway : ProtocolQCGatewayBase
    {
        #region Private Fields

        private readonly IMatrixTransformAnalysisEditor _mtaEditor;

        #endregion

        #region Constructors

        public QCResultsReportGateway(IDependencyContainer container)
            : base(container)
        {
            // Resolved after the base constructor has run, so Container is already set.
            _mtaEditor = Container.Resolve<IMatrixTransformAnalysisEditor>();
        }

        #endregion

        #region Properties

        private IMatrixTransformAnalysisEditor MTAEditor
        {
            get
            {
                return _mtaEditor;
            }
        }

        #endregion

        #region Overrides of ProtocolQCGatewayBase

        public override bool IsIncludedToReport()
        {
            return MTAEditor.ContainsReport<QCResultsReport>();
        }

        public override void Set(QualityControl qualityControl, bool includeToReport = false)
        {
            // Settings are written and audited first, and only then is the report changed; with
            // the default false, any existing report is removed.
            base.Set(qualityControl, includeToReport);
            if (includeToReport)
                MTAEditor.AddReport<QCResultsReport>();
            else
                MTAEditor.RemoveReport<QCResultsReport>();
        }

        public override void Remove()
        {
            // The report removal runs even when the base returned early because no settings
            // existed.
            base.Remove();
            MTAEditor.RemoveReport<QCResultsReport>();
        }

        #endregion
    }
}
