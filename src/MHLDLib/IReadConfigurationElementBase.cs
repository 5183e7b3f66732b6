namespace MHLDLib {

    /// <summary>
    /// A driver's reading configuration (what IMantaHLD.CreateNew gives): edited in the driver's own dialog, persisted
    /// through MCOMMONLib.IDazFilePersist, and giving the usage object (IReadConfigurationMantaUsage) a reading run is
    /// created from, as Manta2XHldProcessor and ReadingsRunSession use it (the type library declaring
    /// it is not in the repo).
    /// </summary>
    public interface IReadConfigurationElementBase {

        /// <summary>
        /// Shows the driver's configuration dialog; false when the user cancels.
        /// </summary>
        bool Edit(int ownerWindowHandle);

        /// <summary>
        /// The configuration's usage object (an IReadConfigurationMantaUsage).
        /// </summary>
        object CreateMantaUsageObj(bool bCreate);

        /// <summary>
        /// When set, no plate image preview is saved with the configuration.
        /// </summary>
        bool SkipPreviewCreation { get; set; }
    }
}
