/*
 * Copies a SaamSettings into a new instance through the base constructor. It adds an IsDeleting
 * flag whose changes raise PropertyChanged, so bound UI can react while removal is pending.
 */
using System.ComponentModel;
using NormeRex.PlugIns.Saam;

namespace NormeRex.Desktop.Controls
{
    public sealed class SaamSettingsViewModel : SaamSettings, INotifyPropertyChanged
    {
        private bool isDeleting;

        public SaamSettingsViewModel(SaamSettings saamSettings) : base(saamSettings.NotificationKind, saamSettings.Type, saamSettings.CanClose, saamSettings.CanSuppress, saamSettings.Message, saamSettings.LinkActions)
        {
        }

        public bool IsDeleting
        {
            get => isDeleting;
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                isDeleting = value;
                OnPropertyChanged(nameof(IsDeleting));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
