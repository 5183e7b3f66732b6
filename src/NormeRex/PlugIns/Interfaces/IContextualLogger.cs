/*
 * Logs at summary, info and error level and shows a SAAM notification identified by a
 * NotificationMessage.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface IContextualLogger
    {
        void LogSummary(string message);
        void LogInfo(string message);
        void LogError(string message);

        void ShowSaam(PluginSaamMessageInfo.NotificationMessage id, string message, SaamMessageType type,
            bool canStopShowing = false, bool raiseLogView = true);
    }
}
