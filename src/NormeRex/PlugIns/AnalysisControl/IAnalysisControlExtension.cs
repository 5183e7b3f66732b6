/*
 * Defines an item located by container and matrix index, and a service that decides whether such
 * an item may be flagged or highlighted.
 */
namespace NormeRex.PlugIns.AnalysisControl
{
    public interface IFlaggable
    {
        int ContainerIndex { get; set; }
        int MatrixIndex { get; set; }
        bool IsInputField { get; set; }
        bool FlaggingAllowed { get; set; }
    }

    public interface ISeriesFlagging
    {
        /// <summary>
        /// Omitting the second argument passes false, so notifications count as not suppressed.
        /// </summary>
        bool CanFlag(IFlaggable flaggable, bool isNotificationsSuppressed = false);

        bool CanHighlight(IFlaggable flaggable);
    }
}
