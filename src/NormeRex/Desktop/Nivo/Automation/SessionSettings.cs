namespace NormeRex.Desktop.Nivo.Automation
{
  /// <summary>
  /// Represents the stuff we need to set up a new browser session
  /// </summary>
  public class SessionSettings
  {
    /// <summary>
    /// All four fields are readonly and set only in the constructor, so settings stay fixed for the
    /// whole session; change them by building a new object.
    /// </summary>
    private readonly string mDocPath;
    private readonly string mUserName;
    private readonly bool mConsole;
    private readonly bool mBrowser;

    /// <summary>
    /// Create a summary object for a brownser session
    /// </summary>
    /// <param name="downloadsFolder">The path to the folder for the files</param>
    /// <param name="userName">The user name of the visitor for this session</param>
    public SessionSettings(string downloadsFolder, string userName, bool showConsole, bool showBrowser)
    {
      // Values are stored as passed, with no check; a null or empty folder or user name is kept
      // and only shows up wherever the session uses it.
      mDocPath = downloadsFolder;
      mUserName = userName;
      mConsole = showConsole;
      mBrowser = showBrowser;
    }

    /// <summary>
    /// Gets the path to the file location
    /// </summary>
    public string DownloadsFolder { get => mDocPath; }

    /// <summary>
    /// Gets the user name for this session
    /// </summary>
    public string UserName { get => mUserName; }

    /// <summary>
    /// Gets a flag indicating if the console should be displayed
    /// </summary>
    public bool ShowConsole { get => mConsole; }

    /// <summary>
    /// Gets a flag indicating if the browser should be displayed
    /// </summary>
    public bool ShowBrowser { get => mBrowser; }
  }
}
