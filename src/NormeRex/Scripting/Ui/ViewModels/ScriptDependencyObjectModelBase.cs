using GalaSoft.MvvmLight;

namespace NormeRex.Scripting.Ui.ViewModels
{
    /// <summary>
    /// Model used with selectable items
    /// </summary>
    public abstract class ScriptDependencyObjectModelBase : ViewModelBase
    {
        /// <summary>
        /// Base for selectable dependencies with an inclusion flag and an optional reason why the
        /// dependency cannot be loaded.
        /// </summary>
        private bool _isIncluded;
        private string? _corruptedReasonMessage;

        protected ScriptDependencyObjectModelBase()
        {
        }

        /// <summary>
        /// Toggles the inclusion of the dependency, if not included these dependencies will not be loaded. If overriden <see cref="CorruptedReasonMessage"/> should be also considered.
        /// </summary>
        public bool IsIncluded
        {
            get { return _isIncluded; }
            set
            {
                // Notifies only on a real change, so setting the same value raises no
                // PropertyChanged.
                if (_isIncluded == value)
                {
                    return;
                }

                _isIncluded = value;
                RaisePropertyChanged(() => IsIncluded);
            }
        }

        /// <summary>
        /// If <see cref="CorruptedReasonMessage"/> is not null then the dependency should be never loaded. The message can be used
        /// to display it to the user.
        /// </summary>
        public string? CorruptedReasonMessage
        {
            get { return _corruptedReasonMessage; }
            // Raises no notification, so set it before the item is shown; later changes are not
            // picked up by the view.
            set { _corruptedReasonMessage = value; }
        }
    }
}
