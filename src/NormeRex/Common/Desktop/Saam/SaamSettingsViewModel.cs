/*
 * Wraps a SaamSettings record so views can bind to it, adding one piece of state, IsDeleting,
 * whose changes raise PropertyChanged. The copy constructor passes the source's Id, Type,
 * CanClose, CanStopShowing, Message, CommandName and LinkActions on to the full constructor, which
 * hands them to the base type.
 */
using System;
using System.ComponentModel;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Common.Desktop.Saam
{
    public sealed class SaamSettingsViewModel : SaamSettings, INotifyPropertyChanged
    {
        private bool _isDeleting;

        /// <summary>
        /// Builds a view model from existing settings by forwarding their values through the full
        /// constructor below.
        /// </summary>
        public SaamSettingsViewModel(SaamSettings saamSettings) : this(saamSettings.Id, saamSettings.Type, 
            saamSettings.CanClose, saamSettings.CanStopShowing, saamSettings.Message, saamSettings.CommandName,
            saamSettings.LinkActions)
        {
        }

        public SaamSettingsViewModel(Guid id, SaamMessageType type, bool canClose, bool canStopShowing, string message,
            string commandName = null , params Action<string>[] linkActions) : base(
            id, type, canClose, canStopShowing, message, commandName, linkActions)
        {

        }

        public bool IsDeleting
        {
            get { return _isDeleting; }
            set
            {
                _isDeleting = value;
                // The event is raised after the field is stored, so handlers that read IsDeleting
                // see the new value; it is raised even when the value did not change.
                RaisePropertyChanged(nameof(IsDeleting));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
