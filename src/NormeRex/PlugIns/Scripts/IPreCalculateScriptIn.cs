using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the current and available data for a pre-calculate event script: the event data and the QC protocol, whose quality control settings the script may change.
    /// </summary>
    public interface IPreCalculateScriptIn : IEventScriptIn, IScriptIn, ITransaction, IProtocolContext<IQCProtocol>
    {
    }
}
