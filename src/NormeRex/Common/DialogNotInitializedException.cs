using System;

namespace NormeRex.Common
{
  /// <summary>
  /// Represents an error that takes place when the
  /// application attempts to interact with a dialog window.
  /// </summary>
  /// <remarks>
  /// This exception is thrown when the application attempts
  /// to open a window
  /// (e.g. show the main window) but this window has not been initialized
  /// yet.
  /// </remarks>
  public class DialogNotInitializedException : Exception
  {
    public DialogNotInitializedException()
      : base()
    { }
    /// <summary>
    /// The parameterless constructor uses the default system message.
    /// </summary>
    public DialogNotInitializedException(string message)
      : base(message)
    { }
  }
}
