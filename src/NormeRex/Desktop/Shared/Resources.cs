namespace NormeRex.Desktop.Shared
{
  /// <summary>
  /// Fixed texts of the desktop container.
  /// </summary>
  internal static class Resources
  {
    /// <summary>
    /// The folder under the user's temp path that holds the desktop's sandboxes (the sandbox
    /// builder's own default root).
    /// </summary>
    internal static string SandboxRootDescription => "NormeRexDesktop";
  }
}
