namespace ImportWizard
{
    /// <summary>
    /// The view model of a plain configuration section (the one the section view model factory makes for a
    /// <c>PlainConfigSection</c>; the results section is one). Its members stand with the section view models,
    /// which are not built.
    /// </summary>
    internal partial class Container2
    {
    }

    /// <summary>
    /// The view model of a measurements section, whose import targets are shown on tabs (the measurements
    /// management control's data context). Its members stand with the section view models, which are not built.
    /// </summary>
    internal partial class ITabbedImportTarget
    {
    }

    /// <summary>
    /// What a container parameters section's view model is, beside its section: the calibration curve it edits.
    /// </summary>
    internal interface CalibrationCurve
    {
    }

    /// <summary>
    /// An item offered in a wizard's list: the text shown and the value it stands for.
    /// </summary>
    internal class Box<T> : System.ComponentModel.INotifyPropertyChanged
    {
        public string Description { get; set; }

        public T TargetObject { get; set; }

        private bool _isSelected;

        /// <summary>
        /// Whether the item is the chosen one of its list; the list it is in (<see cref="ObservableList{T}"/>)
        /// unselects the others when this turns true.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
