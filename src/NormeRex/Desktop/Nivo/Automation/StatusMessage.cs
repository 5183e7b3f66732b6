namespace NormeRex.Desktop.Nivo.Automation
{
  /// <summary>
  /// Represents an automation event that can be logged locally, or with external systems
  /// </summary>
  public class StatusMessage
  {
    /// <summary>
    /// Readonly and set only in the constructor, so a message never changes after creation. Null is
    /// stored as given.
    /// </summary>
    private readonly string mStatus;

    /// <summary>
    /// Create a status message for the nivo automation
    /// </summary>
    /// <param name="status">The system message</param>
    public StatusMessage(string status)
    {
      mStatus = status;
    }

    /// <summary>
    /// Gets the system message recorded for this status event
    /// </summary>
    public string Status { get => mStatus; }
  }
}
