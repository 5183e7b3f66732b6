using System;
using NormeRex.PlugIns.Saam;

namespace NormeRex.PlugIns {
  /// <summary>Provides an implementation of the <see cref="IAnalysisSaamService" /> interface.</summary>
  public class AnalysisSaamService : MarshalByRefObject, IAnalysisSaamService {
    /// <summary>Raised when the plugin calls <see cref="ShowSaam(Saam.PluginSaamMessageInfo)" />.</summary>
    public event Action<Saam.PluginSaamMessageInfo> PluginSaamMessageRequested;

    /// <summary>Displays a SAAM to the user.</summary>
    /// <param name="msgInfo">Message info to be displayed to the user.</param>
    public void ShowSaam(Saam.PluginSaamMessageInfo msgInfo) {
      // The null-conditional call makes ShowSaam do nothing when no handler is attached. It reads
      // the delegate once, so a handler that unsubscribes between the check and the call cannot
      // cause a null reference.
      PluginSaamMessageRequested?.Invoke(msgInfo);
    }
  }
}
