namespace NormeRex.Desktop.Analysis
{
    /// <summary>
    /// Keeps a Win32 dialog (a file dialog) centred on the window that opened it. Its members stand with the
    /// screens that open such dialogs (the file path resolver, the launch), which are not built yet.
    /// </summary>
    public sealed class Win32DialogManager
    {
    }
}
