/*
 * Wraps an optional event type with a fixed display name for the view. Exists is the only property
 * that raises a change notification; Type can be reassigned without one, and Name never changes
 * after construction.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.Roslyn;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class EventTypeViewModel : ViewModelBase
    {
        private bool _isEnabled;
        private readonly string _displayName;
        private EventType? _eventType;
        
        public EventTypeViewModel(string name, EventType? eventType = null)
        {
            Type = eventType;
            _displayName = name;
        }

        public EventType? Type
        {
            get { return _eventType; }
            set { _eventType = value; }
        }

        public string Name => _displayName;

        public bool Exists
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged(() => Exists); }
        }
    }
}
