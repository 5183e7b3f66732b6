/*
 * Read-only view that reports whether the host is currently open.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface IHostState
    {
        bool IsOpen { get; }
    }
}
