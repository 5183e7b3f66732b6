using System.Runtime.CompilerServices;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the protocol available to the script.
    /// </summary>
    public interface IProtocolContext<out TProtocol> where TProtocol : IProtocol
    {
        /// <summary>
        /// Gets the protocol.
        /// </summary>
        TProtocol Protocol { get; }
    }
}
