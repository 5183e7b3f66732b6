/*
 * Shared bindable state for every ribbon button: availability, caption and icon, each settable
 * only by subclasses and announced to the view on change.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace NormeRex.Desktop.Controls.Ribbon
{
    public abstract class RibbonButtonViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Defaults to false, so a button stays unavailable until a subclass sets it.
        /// </summary>
        private bool mIsAvailable;
        private string mLabel;
        private ImageSource mIconSource;

        protected RibbonButtonViewModelBase()
        {
        }

        public bool IsAvailable
        {
            get => mIsAvailable;
            protected set
            {
                mIsAvailable = value;
                // Fires on every assignment, even when the value is unchanged.
                RaisePropertyChanged();
            }
        }

        public string Label
        {
            get => mLabel;
            protected set
            {
                mLabel = value;
                RaisePropertyChanged();
            }
        }

        public ImageSource IconSource
        {
            get => mIconSource;
            protected set
            {
                mIconSource = value;
                RaisePropertyChanged();
            }
        }
    }
}
