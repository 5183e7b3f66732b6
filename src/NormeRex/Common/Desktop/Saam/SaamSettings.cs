/*
 * Holds one message's identity, severity, close and stop-showing options, text, optional command
 * name and link actions. All of these except the command name are set only by the constructor.
 * Only the deleting flag raises a change notification, so a bound view can react when it flips.
 */
using System;

namespace NormeRex.Common.Desktop.Saam
{
  public class SaamSettings : System.ComponentModel.INotifyPropertyChanged
  {
    private bool m_isDeleting;

    public SaamSettings(Guid id, SaamMessageType type, bool canClose, bool canStopShowing, string message, string commandName = null, params Action<string>[] linkActions)
    {
      Id = id;
      Type = type;
      CanClose = canClose;
      CanStopShowing = canStopShowing;
      Message = message;
      // Because this is a params parameter, omitting it yields an empty array rather than null.
      LinkActions = linkActions;
      CommandName = commandName;
    }

    public Guid Id { get; private set; }
    public SaamMessageType Type { get; private set; }
    public bool CanClose { get; private set; }
    public bool CanStopShowing { get; private set; }
    public string Message { get; private set; }
    public Action<string>[] LinkActions { get; private set; }
    public string CommandName { get; set; }

    public bool IsDeleting
    {
      get { return m_isDeleting; }
      set
      {
        m_isDeleting = value;
        // Notifies even when the value is unchanged.
        OnPropertyChanged("IsDeleting");
      }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // Copying to a local means an unsubscription between the check and the call cannot leave a
      // null handler.
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
  }
}
