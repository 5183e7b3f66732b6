using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Base of the section view models that edit a transform's input (the parameter tables, the dose-response curves and
    /// the expression by sample group editors): an analysis section over its configuration section.
    /// </summary>
    internal partial class TransformEditorBase : AnalysisSection
    {
        protected TransformEditorBase(IDependencyContainer dependencyContainer, ConfigSectionBase configSection)
            : base(dependencyContainer, configSection)
        {
            // The one plate preview of the analysis (the container's), shown beside whichever editor is selected.
            Previewer = dependencyContainer.Resolve<IPreviewer>();
        }

        /// <summary>
        /// Flashes, on the plate preview, the positions of what is selected in the editor; an editor with nothing to
        /// show on the plate leaves it as it is.
        /// </summary>
        public virtual void FlashSelectedPositions()
        {
        }

        /// <summary>
        /// Tells the clipboard commands that whether they can run may have changed.
        /// </summary>
        protected virtual void RefreshClipboardCommands()
        {
            ClipboardCutCommand.RaiseCanExecuteChanged();
            ClipboardCopyCommand.RaiseCanExecuteChanged();
            ClipboardPasteCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Marks a section editor that reports the errors of its data on itself (its error notification and description).
    /// </summary>
    internal interface IDataErrorReporter
    {
    }
}
