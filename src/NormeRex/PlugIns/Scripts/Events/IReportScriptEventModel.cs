namespace NormeRex.PlugIns.Scripts.Events
{
    /// <summary>
    /// Interface that represents the event model for a Report Script event.
    /// </summary>
    public interface IReportScriptEventModel
    {
        /// <summary>
        /// Gets the Report Script Out.
        /// </summary>
        ReportOut Out { get; }

        /// <summary>
        /// Gets the Report Script In.
        /// </summary>
        IReportScriptIn In { get; }

        /// <summary>
        /// Gets the Script UI.
        /// </summary>
        IScriptUi Ui { get; }
    }
}
