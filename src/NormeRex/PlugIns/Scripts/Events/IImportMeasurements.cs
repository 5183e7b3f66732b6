namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// An event that imports files into raw data containers.
    /// </summary>
    public interface IImportMeasurements : IEventBase
    {
        /// <summary>
        /// Gets the import.
        /// </summary>
        IEventImport Import { get; }

        /// <summary>
        /// Gets the UI.
        /// </summary>
        IEventScriptUi Ui { get;  }
    }
}
