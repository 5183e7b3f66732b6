namespace NormeRex.Desktop.Nivo.Automation
{
  /// <summary>
  /// Represents the various pages available on a nivo site
  /// </summary>
  public interface INivoPages
  {
    /// <summary>
    /// Gets the web path to the Home page
    /// </summary>
    string GetHome();
  }
}
