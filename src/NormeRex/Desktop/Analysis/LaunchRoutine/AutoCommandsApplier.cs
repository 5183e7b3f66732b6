 /*
  * Resolves its three collaborators from a dependency container once. Each Apply call then checks
  * the launch parameters of a package opened as a protocol. When a raw data import is the only
  * option requested, it reads the raw auto commands from the gateway and passes them, with the
  * parameters, to the argument operations.
  */
 using NormeRex.CommandLine.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.Analysis.LaunchRoutine
{
    public class AutoCommandsApplier
    {
        /// <summary>
        /// Resolve runs here at construction, so the container must already hold all three services
        /// before this applier is created.
        /// </summary>
        public AutoCommandsApplier(IDependencyContainer container)
        {
            _analysisArgumentsOperations = container.Resolve<AnalysisArgumentsOperations>();
            _autoCommandsGateway = container.Resolve<IAutoCommandsGateway>();
            _package = container.Resolve<IAssayPackageContent>();
        }

        #region Private Properties

        private readonly AnalysisArgumentsOperations _analysisArgumentsOperations;
        private readonly IAutoCommandsGateway _autoCommandsGateway;
        private readonly IAssayPackageContent _package;

        private AnalysisArgumentsOperations AnalysisArgumentsOperations { get { return _analysisArgumentsOperations; } }
        private IAutoCommandsGateway AutoCommandsGateway { get { return _autoCommandsGateway; } }
        private IAssayPackageContent Package { get { return _package; } }
        #endregion

        public void Apply(AnalysisLaunchParameters launchParameters)
        {
            if (_package.IsOpenedAsProtocol)
            {
                // Every other launch option must be unset: other imports, initial tab,
                // calculation, printing, report format, window suppression, auto login and exit.
                // Any one of them being set skips the gateway call entirely.
                if (launchParameters.IsRawDataImportSet &&
                    !launchParameters.IsFieldDataImportSet &&
                    !launchParameters.IsSampleIDsImportSet &&
                    !launchParameters.IsContainerIDsImportSet &&
                    !launchParameters.IsTweaksImportSet &&
                    !launchParameters.InitialTab.HasValue &&
                    !launchParameters.Calculate &&
                    !launchParameters.Print &&
                    launchParameters.ReportFormat == PlugIns.Reporting.ReportFormat.None &&
                    !launchParameters.NoAppWin &&
                    !launchParameters.AutoLogin &&
                    !launchParameters.Exit)
                {
                    var commandLineArgs = AutoCommandsGateway.GetRaw();

                    var modifiedArgs = AnalysisArgumentsOperations.Append(launchParameters, commandLineArgs);
                }
            }
        }
    }
}
