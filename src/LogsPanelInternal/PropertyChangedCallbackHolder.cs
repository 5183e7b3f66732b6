namespace LogsPanelInternal
{
  internal sealed class PropertyChangedCallbackHolder
  {
    /// <summary>
    /// Called when a log tree view is given other logs; unset, the tree follows its logs through its binding alone.
    /// </summary>
    internal static System.Windows.PropertyChangedCallback Callback;
  }
}
