using NormeRex.PlugIns.Scripts.ReportModels;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the Save event script output.
    /// </summary>
    public interface ISaveEventScriptOut:IScriptErrorReporting
    {
    }
}
