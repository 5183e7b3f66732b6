namespace NormeRex.Desktop.Nivo.Launcher.Configuration {
    /// <summary>
    /// The progress a screen shows while the Nivo session works: busy or not, and the last status text.
    /// </summary>
    public interface IVisualProgressReporter {
        bool IsBusy { get; }
        string Status { get; }
    }
}
