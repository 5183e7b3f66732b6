/*
 * Wraps each supplied import script in a ScriptFileViewModel, appends one fallback entry and
 * selects the first item. Bindings can change the selection through either the item or its index.
 * Each real change raises property notifications for both properties and then the
 * SelectedScriptChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight;

using NormeRex.Data.Import;

namespace NormeRex.Desktop.Wizard.Steps.ViewModels
{
    public class ImportScriptSelectionViewModel : ObservableObject
    {
        private readonly List<ScriptFileViewModel> _scripts;
        public event EventHandler SelectedScriptChanged;

        private ScriptFileViewModel _selectedScript;

        public ImportScriptSelectionViewModel(IEnumerable<ImportScriptData> scriptFilePaths)
        {
            _scripts = new List<ScriptFileViewModel>();
            _scripts.AddRange(scriptFilePaths.Select(x => new ScriptFileViewModel(x)));
            // The fallback entry is always last, so the list is never empty; with no scripts
            // supplied it is the only entry and becomes the selection.
            _scripts.Add(new ScriptFileViewModel());
            SelectedScript = _scripts.FirstOrDefault();
        }

        public List<ScriptFileViewModel> Scripts
        {
            get { return _scripts; }
        }

        public ScriptFileViewModel SelectedScript
        {
            get => _selectedScript;
            private set
            {
                // Re-selecting the same item returns early, so no duplicate notifications or
                // events are raised.
                if (_selectedScript == value) return;
                _selectedScript = value;
                RaisePropertyChanged(() => SelectedScript);
                // The index is derived from the selected item, so it must be re-announced whenever
                // the item changes.
                RaisePropertyChanged(() => SelectedScriptIndex);
                SelectedScriptChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedScriptIndex
        {
            // Gives -1 only if the selected item is not in the list, which the constructor
            // prevents.
            get => _scripts.IndexOf(SelectedScript);
            set
            {
                // Out-of-range values such as -1 are ignored and leave the current selection
                // unchanged.
                if (value > -1 && value < _scripts.Count)
                {
                    SelectedScript = _scripts[value];
                }
            }
        }
    }
}
