using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the current and available data for an ordinary event script (loaded, calculated, pre-render, pre-exit): the event data and the protocol.
    /// </summary>
    public interface IOrdinaryScriptIn : IEventScriptIn, IScriptIn, ITransaction, IProtocolContext<IProtocol>
    {
    }
}
