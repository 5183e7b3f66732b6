using NormeRex.PlugIns.Scripts.ReportModels;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents all out data for the event script.
    /// </summary>
    public interface IEventScriptOut: IScriptErrorReporting
    {
    }
}
