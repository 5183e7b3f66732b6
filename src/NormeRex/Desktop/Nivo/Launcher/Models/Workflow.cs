namespace NormeRex.Desktop.Nivo.Launcher.Models {

    /// <summary>
    /// What follows a protocol's measurement: the exported file is opened, handed to the analysis program with a
    /// NormeRex protocol, or handed to the New Protocol Wizard.
    /// </summary>
    public enum Workflow {
        MeasureAndExport,
        LaunchProtocol,
        LaunchNPW
    }
}
