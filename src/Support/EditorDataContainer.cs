/*
 * Holds the Summary and Editor values for binding and raises PropertyChanged only when a setter
 * receives a value different from the stored one. Summary uses string value equality, while Editor
 * compares by reference because it is typed as object.
 */
using System.ComponentModel;
using NormeRex.Desktop.Editors;

namespace Support;

internal class EditorDataContainer:IDataContainer, INotifyPropertyChanged
{
    private string _Summary;

    public EditorDataContainer()
    {
    }

    public string Summary
    {
        get => _Summary;
        set
        {
            if (_Summary == value)
            {
                return;
            }

            _Summary = value;
            OnPropertyChanged(nameof(Summary));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string info)
    {
        PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
        propertyChangedEventHandler?.Invoke(this, new PropertyChangedEventArgs(info));
    }

    private object _Editor;

    public object Editor
    {
        get => _Editor;
        set
        {
            if (_Editor == value)
            {
                return;
            }

            _Editor = value;
            OnPropertyChanged(nameof(Editor));
        }
    }
}
