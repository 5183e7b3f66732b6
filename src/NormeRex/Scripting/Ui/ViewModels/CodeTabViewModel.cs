/*
 * Hosts a script code editor inside a tab and tracks whether the user edited the code. Edits
 * reported by the editor set HasChanges, except while SetContext or ClearContent reload the editor
 * under the suppression flag. Saving copies the editor text into the script only when changes
 * exist.
 */
using System;
using System.Linq;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns;
using NormeRex.Scripting.Ui.Services;
using NormeRex.Scripting.Validation;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class CodeTabViewModel : ScriptTabViewModelBase
    {
        private readonly ScriptCodeEditorViewModel _codeEditorViewModel;

        public CodeTabViewModel(IDependencyContainer container) : base(container)
        {
            _codeEditorViewModel = new ScriptCodeEditorViewModel(container);
            // Any CodeChanged from the editor marks the tab as changed through OnStateChanged.
            CodeEditorViewModel.CodeChanged += OnStateChanged;
        }

        public ScriptCodeEditorViewModel CodeEditorViewModel => _codeEditorViewModel;

        public bool HasCompilationErrors => CodeEditorViewModel.CompilationErrors.Any();

        private void OnStateChanged(object sender, EventArgs e)
        {
            if (_suppressStateChangedEvent)
            {
                return;
            }

            HasChanges = true;
        }

        public override void SetContext(NormeRex.Data.Xml.Script.Script script, EventType eventType, EventDestinationType destinationType)
        {
            _suppressStateChangedEvent = true;
            base.SetContext(script, eventType, destinationType);

            // Runs after the base call, so it reads Script and EventType as they stand once the
            // new context is set.
            CodeEditorViewModel.Initialize(Script, EventType);
            // Clearing events may be raised by the AvalonEdit so reset the change indicator to false after those.
            HasChanges = false;
            _suppressStateChangedEvent = false;
            
        }

        public override void ClearContent()
        {
            _suppressStateChangedEvent = true;

            CodeEditorViewModel.Clear();
            // Clearing events may be raised by the AvalonEdit so reset the change indicator to false after those.
            HasChanges = false;
            _suppressStateChangedEvent = false;
        }

        public override bool TrySaveConfiguration(out string? errorMessage)
        {
            errorMessage = null;

            if (HasChanges)
            {
                // When there are no changes, Script.Code is left untouched. No validation happens
                // here, and the method always reports success with a null message.
                Script.Code = CodeEditorViewModel.Code;
            }

            return true;
        }
    }
}
