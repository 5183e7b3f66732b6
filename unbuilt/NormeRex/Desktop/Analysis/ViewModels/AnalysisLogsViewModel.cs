/*
 * Exposes the data hub's calculation log, error log and the analysis's log-support flag as
 * bindable properties. The constructor copies the current values, then subscribes to the hub's
 * change events and the analysis Initialized event so later updates go through the same setters.
 * Those setters raise PropertyChanged only when the value differs. SelectedLogIndex is plain
 * storage with no notification.
 */
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Analysis.Core;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class AnalysisLogsViewModel : ViewModelBase
    {
        private readonly AssayProtocolDataHub _dataHub;

        private int _selectedLogIndex;
        private bool _isLogSupported;
        private string _calculationLog;
        private string _errorLog;

        public AnalysisLogsViewModel(AssayProtocolDataHub dataHub)
        {
            _dataHub = dataHub;
            IsLogSupported = dataHub.Analysis.IsLogSupported;
            CalculationLog = _dataHub.AnalysisCalculationLog;
            ErrorLog = _dataHub.AnalysisErrorLog;

            // These subscriptions are not removed here, so the hub keeps a reference to this view
            // model for as long as the hub lives.
            _dataHub.Analysis.Initialized += analysis => IsLogSupported = analysis.IsLogSupported;
            _dataHub.CalculationLogChanged += value => CalculationLog = value;
            _dataHub.ErrorLogChanged += value => ErrorLog = value;
        }

        public int SelectedLogIndex
        {
            get { return _selectedLogIndex; }
            set { _selectedLogIndex = value; }
        }

        public bool IsLogSupported
        {
            get { return _isLogSupported; }
            private set
            {
                if (_isLogSupported == value) return;
                _isLogSupported = value;
                RaisePropertyChanged(() => IsLogSupported);
            }
        }

        public string CalculationLog
        {
            get { return _calculationLog; }
            private set
            {
                // This is an ordinal string comparison: the same text, or null replaced by null,
                // raises nothing.
                if (_calculationLog == value) return;
                _calculationLog = value;
                RaisePropertyChanged(() => CalculationLog);
            }
        }

        public string ErrorLog
        {
            get { return _errorLog; }
            private set
            {
                if (_errorLog == value) return;
                _errorLog = value;
                RaisePropertyChanged(() => ErrorLog);
            }
        }
    }
}
