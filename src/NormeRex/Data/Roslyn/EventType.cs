namespace NormeRex.Data.Roslyn
{
    /// <summary>
    /// User field configuration editor plugin's event types.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// A main application window has initialized, a matrix, if one exists has been created and loaded from a session, 
        /// environment has been prepared for the user
        /// </summary>
        Loaded,

        /// <summary>
        /// An event raised when calculation is about to start.
        /// At the start of the calculation, Transform MatrixContainer is cleared to make sure there are no
        /// open calibration related containers from a previously run protocols.
        /// New ones will be created during the PreCalculate event
        /// </summary>
        PreCalculate,

        /// <summary>
        /// A protocol preparation stage when plugins can modify the default content of the protocol, register or instantiate services and
        /// during this stage a loaded measurements container (log) can be manipulated individually 
        /// e.g. a Study Container for multiple logs or a source container with a measurements read by a plate reader 
        /// (Synergy MX, flurostar, etc.).
        /// It is the last stage before the Calculation starts.
        /// </summary>
        Calculated,

        /// <summary>
        /// About to render a report before the Report Viewer appears.
        /// </summary>
        /// <remarks>
        /// This is a convenience method to provide the results matrix rather
        /// than create a new transform just for this purpose.
        /// </remarks>
        PreRender,

        /// <summary>
        /// About to save the protocol.
        /// </summary>
        PreSave,

        /// <summary>
        /// The protocol was successfully saved.
        /// </summary>
        Saved,

        /// <summary>
        /// About to save the results to a session file(.mrslt).
        /// </summary>
        PreSaveImported,

        /// <summary>
        /// The results were succesfully saved.
        /// </summary>
        SavedImported,

        /// <summary>
        /// Before exiting.
        /// </summary>
        PreExit,

        /// <summary>
        /// The developer or user can define other event types and use them
        /// and anywhere to run custom method attributed with [CustomEventHandler(true, <EventType.Custom), "custom,other")]
        /// </summary>
        Custom,

        /// <summary>
        /// About to import a measurement data file.
        /// </summary>
        /// <remarks>
        /// Can be used to load a log with the required measurements manually based on the parameters stored in metadata at the time of import.
        /// </remarks>
        ImportMeasurements,

        /// <summary>
        /// Announces that a calculation has begun.
        /// </summary>
        CalculationStarted,

        /// <summary>
        /// Transforms imported measurements; only the script of the import's destination (local or global) runs.
        /// </summary>
        TransformData
    }
}
