using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the report script input.
    /// </summary>
    public interface IReportScriptIn : IScriptIn, ITransaction, IProtocolContext<IProtocol>
    {
        /// <summary>
        /// Gets the report.
        /// </summary>
        ReportWrapper Report { get; }
    }
}
