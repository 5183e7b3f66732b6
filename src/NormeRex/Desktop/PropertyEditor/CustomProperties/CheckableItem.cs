/*
 * Wraps an ISelectableItem so it can be shown with a checkbox: display name, value and colour are
 * read straight from the wrapped item, while the selection flag lives only in this wrapper.
 * Changing the flag raises both PropertyChanged and IsSelectedChanged.
 */
using System;
using NormeRex.Desktop.PropertyEditor.Annotations;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
  public class CheckableItem : ISelectableItem, System.ComponentModel.INotifyPropertyChanged
  {
    private readonly ISelectableItem _core;
    private bool _isSelected;

    public event Action<CheckableItem, bool> IsSelectedChanged;

    public CheckableItem(ISelectableItem core)
    {
      _core = core;
    }

    public string DisplayName
    {
      get { return _core.DisplayName; }
    }

    public string Value
    {
      get { return _core.Value; }
    }

    public bool HasColour
    {
      get { return _core.HasColour; }
    }

    public string Colour
    {
      get { return _core.Colour; }
    }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        // Assigning the current value returns here, so neither event fires.
        if (_isSelected == value)
        {
          return;
        }
        _isSelected = value;

        // Property-change listeners are notified before IsSelectedChanged subscribers, and both
        // receive the new value.
        RaisePropertyChanged("IsSelected");
        RaiseIsSelectedChanged(value);
      }
    }

    private void RaiseIsSelectedChanged(bool isSelected)
    {
      if (IsSelectedChanged != null)
      {
        IsSelectedChanged(this, isSelected);
      }
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void RaisePropertyChanged(string propertyName)
    {
      // Copying the handler to a local first means a listener that unsubscribes between the null
      // check and the call cannot cause a null invocation.
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

  }
}
