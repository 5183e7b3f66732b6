/*
 * Edits the name of one output matrix and keeps its id and name in step with rename events from
 * the hub. Typed changes are debounced through a delay engine before they are announced. The
 * _suppressUpdate flag separates programmatic name changes from user edits so that neither loops
 * back into the other. Dispose detaches the hub and delay handlers.
 */
using GalaSoft.MvvmLight.Threading;
using NormeRex.PlugIns;
using System;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class TransformOutputViewModel : SourcedViewModelBase
    {
        private readonly DelayOperationEngine _namePropertyUpdateDelay =
            new DelayOperationEngine(300);

        private bool _suppressUpdate;
        private string _lastCorrectName;
        private string _name;

        public TransformOutputViewModel(
            IDependencyContainer container, string outputId, string outputName, bool isReadOnly)
            : base(container)
        {
            Id = outputId;
            _name = outputName;
            // Holds the last non-empty name, which RestoreName puts back after the user blanks the
            // name.
            _lastCorrectName = outputName;
            IsReadOnly = isReadOnly;

            Hub.MatrixIdUpdated += HubMatrixIdUpdated;
            Hub.MatrixNameUpdated += HubMatrixNameUpdated;
            _namePropertyUpdateDelay.Elapsed += OnNamePropertyUpdated;
        }

        public string Id { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
                // Each user edit restarts the delay, so only a pause in typing reaches
                // OnNamePropertyUpdated; changes made through SetName skip this.
                if (!_suppressUpdate)
                    _namePropertyUpdateDelay.Restart();
            }
        }

        public bool IsReadOnly { get; }

        public void RestoreName()
        {
            SetName(_lastCorrectName);
        }

        private void OnNamePropertyUpdated(object obj)
        {
            // An empty name is not recorded: clearing Out1 keeps Out1 as the name that RestoreName
            // brings back.
            _lastCorrectName = !string.IsNullOrEmpty(_name) ? _name : _lastCorrectName;
            // Handlers run on the UI thread, whichever thread raised Elapsed.
            DispatcherHelper.CheckBeginInvokeOnUI(RaiseOutputMatrixNameChanged);
        }

        private void HubMatrixIdUpdated(object sender, MatricesIdsUpdatedEventArgs e)
        {
            if (!e.UpdatedMatricesIds.ContainsKey(Id))
                return;

            // Follows id remaps, so later name events and handlers see the current id.
            Id = e.UpdatedMatricesIds[Id];
        }

        private void HubMatrixNameUpdated(object sender, MatricesNamesUpdatedEventArgs e)
        {
            // Hub renames triggered by this view model's own OutputMatrixNameChanged handlers are
            // ignored here.
            if (_suppressUpdate)
                return;

            if (!e.UpdatedMatricesNames.ContainsKey(Id))
                return;

            SetName(e.UpdatedMatricesNames[Id]);
        }

        private void SetName(string name)
        {
            _suppressUpdate = true;
            Name = name;
            _suppressUpdate = false;
        }

        public event EventHandler OutputMatrixNameChanged;

        private void RaiseOutputMatrixNameChanged()
        {
            _suppressUpdate = true;
            OutputMatrixNameChanged?.Invoke(this, EventArgs.Empty);
            _suppressUpdate = false;
        }

        public override void SetIsReadOnly(bool isReadOnly)
        {
        }

        protected override void DisposeExecute()
        {
            Hub.MatrixIdUpdated -= HubMatrixIdUpdated;
            Hub.MatrixNameUpdated -= HubMatrixNameUpdated;
            _namePropertyUpdateDelay.Elapsed -= OnNamePropertyUpdated;
        }
    }
}
