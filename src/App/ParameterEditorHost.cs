using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex;
using NormeRex.Common;
using NormeRex.Desktop.Controls.CommandLine;
using NormeRex.PlugIns;

namespace App
{
    /// <summary>
    /// View model for the analysis launch cmd line editor.
    /// </summary>
    internal partial class ParameterEditorHost : ObservableObject, IDisposable
    {
        private readonly IDependencyContainer container;
        private readonly AnalysisLaunchParameters launchParameters;

        private readonly IReadOnlyList<ParameterEditorBase> allCmdBuilders;
        private readonly IReadOnlyList<ParameterEditorBase> cmdBuilders;
        private readonly ProtocolParameterEditor protocolCmdBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterEditorHost"/> class.
        /// </summary>
        /// <param name="container">The <see cref="IDependencyContainer"/>.</param>
        /// <param name="launchParameters">The <see cref="AnalysisLaunchParameters"/>.</param>
        /// <param name="isDesigner">Flag indicating whether the viewmodel is instantiated for design.</param>
        /// <param name="isForBatch">Flag indicating whether the cmd line is created for batch execution.</param>
        public ParameterEditorHost(
            IDependencyContainer container,
            AnalysisLaunchParameters launchParameters,
            bool isDesigner,
            bool isForBatch)
        {
            // Subscribed before anything else so that any validation raised while editors are
            // created already refreshes IsProtocolEmpty; Dispose removes this handler again.
            this.VisibilityChanged += this.OnVisibilityChanged;

            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.launchParameters = launchParameters ?? throw new ArgumentNullException(nameof(launchParameters));

            // The editors are built and subscribed before the protocol editor exists, so
            // CmdBuilders never contains it and InvokeValidation does not call Update on it.
            this.cmdBuilders = this.CreateEditors(isForBatch);

            // The protocol editor exists only in designer mode; otherwise ProtocolCmdBuilder stays
            // null and views must tolerate that.
            if (isDesigner)
            {
                this.protocolCmdBuilder = new ProtocolParameterEditor(container, launchParameters);

                this.protocolCmdBuilder.ParametersUpdated += this.OnParametersUpdated;
            }

            // Union appends the protocol editor after the regular editors and drops duplicates;
            // with no protocol editor an empty array keeps the union equal to CmdBuilders.
            this.allCmdBuilders = this.CmdBuilders.Union(this.protocolCmdBuilder?.AsArray() ?? Array.Empty<ParameterEditorBase>()).ToArray();
        }

        /// <summary>
        /// Gets the <see cref="IDependencyContainer"/>.
        /// </summary>
        protected IDependencyContainer Container => this.container;

        /// <summary>
        /// Gets the <see cref="AnalysisLaunchParameters"/>.
        /// </summary>
        public AnalysisLaunchParameters AnalysisLaunchParameters => this.launchParameters;

        /// <summary>
        /// Gets a sorted list of all parameter editors.
        /// </summary>
        private IReadOnlyList<ParameterEditorBase> AllCmdBuilders => this.allCmdBuilders;

        /// <summary>
        /// Gets a sorted list of parameter editors.
        /// </summary>
        public IReadOnlyList<ParameterEditorBase> CmdBuilders => this.cmdBuilders;

        /// <summary>
        /// Gets the protocol parameter editor.
        /// </summary>
        public ProtocolParameterEditor ProtocolCmdBuilder => this.protocolCmdBuilder;

        /// <summary>
        /// Gets a flag indicating that the protocol is empty.
        /// </summary>
        public bool IsProtocolEmpty
        {
            get
            {
                // Reports empty only while the protocol editor is visible, so a hidden editor
                // never flags a missing assay package path.
                return this.IsProtocolEditorVisible
                    ? string.IsNullOrEmpty(this.AnalysisLaunchParameters.AssayPackageFilePath)
                    : false;
            }
        }

        /// <summary>
        /// Update request sender.
        /// </summary>
        public event Action VisibilityChanged;

        /// <summary>
        /// Gets the error.
        /// </summary>
        public string Error
        {
            get
            {
                // Messages are joined one per line, and Distinct keeps a message shared by several
                // editors from showing more than once; with no errors the result is an empty
                // string.
                return string.Join(
                    Environment.NewLine,
                    this.AllCmdBuilders
                        .Where(x => x.HasErrors)
                        .Select(x => x.Error)
                        .Distinct());
            }
        }

        private void InvokeValidation()
        {
            // Only the regular editors are updated; the protocol editor still contributes to Error
            // through AllCmdBuilders.
            this.CmdBuilders.ForEach(x => x.Update());

            this.VisibilityChanged?.Invoke();
        }

        /// <summary>
        /// Creates command line editors.
        /// </summary>
        /// <param name="isForBatch">Flag indicating whether the cmd line is created for batch execution.</param>
        /// <returns>The collection of editors.</returns>
        private IReadOnlyList<ParameterEditorBase> CreateEditors(bool isForBatch)
        {
            // ToArray materializes the iterator once, so every caller shares the same editor
            // instances instead of new ones built on each enumeration.
            var editors = this.GetEditors(isForBatch).ToArray();

            editors.ForEach(x => x.ParametersUpdated += this.OnParametersUpdated);

            return editors;
        }

        /// <summary>
        /// Gets a collection of <see cref="ParameterEditorBase"/> instances for the analyze launch settings.
        /// </summary>
        /// <param name="isForBatch">Flag indicating whether the command line is created for batch execution.</param>
        /// <returns>A collection of editors.</returns>
        private IEnumerable<ParameterEditorBase> GetEditors(bool isForBatch)
        {
            // Raw import is offered only for batch execution.
            yield return new ImportRawParameterEditor(this.Container, this.AnalysisLaunchParameters)
            {
                IsAvailable = isForBatch
            };

            // The order in which editors are yielded here is the order of CmdBuilders and of the
            // joined error messages.
            yield return new ImportSampleIdsParameterEditor(this.Container, this.AnalysisLaunchParameters);
            yield return new ImportContainersIdsParameterEditor(this.Container, this.AnalysisLaunchParameters);
            yield return new ImportFieldParameterEditor(this.Container, this.AnalysisLaunchParameters);
            yield return new ImportTweaksParameterEditor(this.Container, this.AnalysisLaunchParameters);
            yield return new TabIndexParameterEditor(this.Container, this.AnalysisLaunchParameters);
            yield return new CalculateParameterEditor(this.Container, this.AnalysisLaunchParameters);

            yield return new ExportParameterEditor(this.Container, this.AnalysisLaunchParameters);
            yield return new PrintParameterEditor(this.Container, this.AnalysisLaunchParameters);

            // This editor also takes isForBatch, so its behaviour can differ between batch and
            // interactive launches.
            yield return new AutoLogInParameterEditor(this.Container, this.AnalysisLaunchParameters, isForBatch);
            yield return new NoWindowParameterEditor(this.Container, this.AnalysisLaunchParameters);
            yield return new ExitParameterEditor(this.Container, this.AnalysisLaunchParameters);
        }

        /// <summary>
        /// Event handler when ParametersUpdated event is generated.
        /// </summary>
        private void OnParametersUpdated()
        {
            this.InvokeValidation();
        }

        /// <summary>
        /// Raises the property change notification for <see cref="IsProtocolEmpty"/>.
        /// </summary>
        private void OnVisibilityChanged()
        {
            this.RaisePropertyChanged(nameof(this.IsProtocolEmpty));
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // The full list is used so that the protocol editor's subscription is removed as well.
            this.allCmdBuilders.ForEach(x => x.ParametersUpdated -= this.OnParametersUpdated);

            this.VisibilityChanged -= this.OnVisibilityChanged;
        }
    }
}
