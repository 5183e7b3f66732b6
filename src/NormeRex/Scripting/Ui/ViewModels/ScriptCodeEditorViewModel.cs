/*
 * Backs a code editor: it owns the text document, validates its content with a CodeValidator and
 * exposes the resulting compilation errors and editor markers. Each user edit clears the current
 * errors, raises CodeChanged and restarts a delay timer. When the timer elapses, validation runs
 * on the UI thread, refills CompilationErrors, draws markers if a marker service is attached and
 * raises CodeValidated. Initialize and Clear set the text under a suppression flag, so
 * programmatic loads neither raise CodeChanged nor restart the timer; Initialize validates at once
 * instead.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using ICSharpCode.AvalonEdit.Document;
using NormeRex.Common;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns;
using NormeRex.Scripting.Ui.Services;
using NormeRex.Scripting.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Data.Xml.Script;
using Converters;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class ScriptCodeEditorViewModel : ViewModelBase, IDisposable
    {
        private readonly IDependencyContainer _container;
        private readonly TextDocument _document;
        private readonly ObservableCollection<ScriptCompilationError> _scriptCompilationErrors = new ObservableCollection<ScriptCompilationError>();
        private readonly DelayOperationEngine _delayOperationEngine;
        private readonly CodeValidator _codeValidator;
        private EventType? _eventType;
        /// <summary>
        /// True while the view model replaces the text itself; RaiseCodeChanged returns early, so
        /// such changes are not reported as edits.
        /// </summary>
        private bool _suppressDocumentChangedEvents;
        private EventHandler? _codeChanged;
        private EventHandler? _codeValidated;
        /// <summary>
        /// Null until a view attaches one. Validation still fills CompilationErrors without it;
        /// only the markers are skipped.
        /// </summary>
        private TextMarkerService? _textMarkerService;
        private bool _errorsVisible = true;

        public ScriptCodeEditorViewModel(IDependencyContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));

            _document = new TextDocument();
            _codeValidator = Container.Resolve<CodeValidator>();
            Document.TextChanged += OnDocumentTextChanged;

            _delayOperationEngine = new DelayOperationEngine();
            _delayOperationEngine.Elapsed += OnDelayOperationEngineElapsed;
        }

        private IDependencyContainer Container => _container;

        public TextDocument Document => _document;

        public string Code => Document.Text;

        public bool ErrorsVisible
        {
            get => _errorsVisible;
            set
            {
                _errorsVisible = value;
                RaisePropertyChanged(() => ErrorsVisible);
            }
        }

        public ObservableCollection<ScriptCompilationError> CompilationErrors => _scriptCompilationErrors;

        public event EventHandler CodeChanged
        {
            add => _codeChanged += value;
            remove => _codeChanged -= value;
        }

        public event EventHandler CodeValidated
        {
            add { _codeValidated += value; }
            remove { _codeValidated -= value; }
        }

        private void OnDelayOperationEngineElapsed(object __)
        {
            // Marshals the call to the UI thread because ValidateInput reads the document and
            // changes a bound collection; CheckBeginInvokeOnUI runs it directly when already on
            // that thread.
            DispatcherHelper.CheckBeginInvokeOnUI(ValidateInput);
        }

        public void Initialize(string code, 
            EventType? eventType = default, IEnumerable<IScriptAssembly>? assemblies = default, IEnumerable<IScriptNamespace>? namespaces = default)
        {
            _suppressDocumentChangedEvents = true;

            // Cancels a delayed validation still pending from earlier edits; the synchronous
            // validation below replaces it.
            _delayOperationEngine.Stop();

            RemoveMarkersAndErrorsSilently();

            Document.Text = code;

            // References and _eventType must be in place before ValidateInput, which passes
            // _eventType to the validator.
            _codeValidator.UpdateAssemblies(assemblies, namespaces);
            _eventType = eventType;
            
            ValidateInput();

            _suppressDocumentChangedEvents = false;
        }

        public void Initialize(Script script, EventType? eventType = default)
        {
            if (script == null)
            {
                throw new ArgumentNullException(nameof(script));
            }
            
            Initialize(script.Code, eventType, script.Assemblies, script.Namespaces);
        }

        /// <summary>
        /// Clearing a text document will add the clearing action to the undo operations.
        /// This method clears the undo stack of the document.
        /// </summary>
        public void ClearUndoStack()
        {
            // Call this after a load that should not be undoable; neither Initialize nor Clear
            // empties the undo stack itself.
            Document.UndoStack.ClearAll();
        }

        internal void SetTextMarkerService(TextMarkerService? textMarkerService)
        {
            // Assume this is trivial so execute on the calling thread

            _textMarkerService = textMarkerService ?? throw new ArgumentNullException(nameof(textMarkerService));
            
            // If we set the marker service later and there are already compile errors do it now
            if (_codeValidator.Initialized)
            {
                ValidateInput();
            }
        }

        public void Clear()
        {
            _suppressDocumentChangedEvents = true;

            // Unlike Initialize, no validation follows, so CompilationErrors stays empty until the
            // next edit or validation.
            Document.Text = string.Empty;
           
            RemoveMarkersAndErrorsSilently();

            _suppressDocumentChangedEvents = false;
        }

        /// <summary>
        /// This validates the editor code (e.g. for errors) before saving to the configuration. This might
        /// be performance intensive depending on the editor code size.
        /// </summary>
        public bool ValidateEditorCode(out string errorMessage)
        {
            errorMessage = null;

            ValidateInput();

            if (CompilationErrors.Any())
            {
                // Example: two errors with messages "A" and "B" give "A" and "B" on separate
                // lines, and the method returns false.
                errorMessage = string.Join(Environment.NewLine, CompilationErrors.Select(c => c.Message).ToArray());
                return false;
            }

            return true;
        }

        private void ValidateInput()
        {
            // Clears markers and errors first so a run that finds nothing leaves no stale markers.
            // The timer is stopped because this run supersedes any pending one.
            RemoveMarkersAndErrorsSilently();
            CompilationErrors.Clear();

            _delayOperationEngine.Stop();

            var errors = _codeValidator.GetCompilationErrors(Document.Text, _eventType);
            // Reuses the result if it is already an array; otherwise it is materialized once so it
            // is not enumerated again for the markers and the list.
            var compilationErrors = errors as ScriptCompilationError[] ?? errors.ToArray();
            if (compilationErrors.Any())
            {
                CreateMarkers(compilationErrors);
                CompilationErrors.AddRange(compilationErrors);
            }

            // Raised after every validation, including runs that find no errors.
            RaiseCodeValidated();
        }

        private void CreateMarkers(ScriptCompilationError[] compilations)
        {
            if (_textMarkerService == null)
            {
                return;
            }

            foreach (var compilation in compilations)
            {
                // Each error gives the marker service both an offset and length range and a line
                // and column position.
                _textMarkerService.CreateError(compilation.Offset, compilation.Length, compilation.Line, compilation.Column, compilation.Message);
            }
        }

        protected virtual void RaiseCodeChanged()
        {
            if (_suppressDocumentChangedEvents)
            {
                return;
            }

            // Restarts the delay timer with ValidationDelay; OnDelayOperationEngineElapsed
            // validates once it elapses.
            _delayOperationEngine.Restart(TimeHelpers.ValidationDelay);

            // Errors from the previous text are dropped at once, since their offsets may no longer
            // match the edited document.
            RemoveMarkersAndErrorsSilently();

            _codeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RemoveMarkersAndErrorsSilently()
        {
            // Clears without raising CodeValidated, although CompilationErrors.Clear still
            // notifies observers of the collection.
            _textMarkerService?.Clear();
            CompilationErrors.Clear();
        }

        public void Dispose()
        {
            // Disposes the timer and the validator resolved in the constructor.
            _delayOperationEngine?.Dispose();
            _codeValidator?.Dispose();
        }

        protected virtual void RaiseCodeValidated()
        {
            _codeValidated?.Invoke(this, EventArgs.Empty);
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            RaiseCodeChanged();
        }
    }
}
