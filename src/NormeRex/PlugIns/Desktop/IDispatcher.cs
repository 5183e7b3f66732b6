/*
 * Six priority levels and a dispatcher contract that runs a delegate with arguments. Invoke
 * returns the delegate's result as object, and BeginInvoke returns a Task. Each of them can be
 * tied to a dispatcher object.
 */
using System;
using System.Threading.Tasks;

namespace NormeRex.PlugIns.Desktop
{
    public enum Priority
    {
        Idle = 0,
        Background = 1,
        Loaded = 2,
        Render = 3,
        Normal = 4,
        Send = 5
    }

    public interface IDispatcher : IDisposable
    {
        object Invoke(Priority priority, Delegate d, params object[] args);

        object Invoke(object dispatcherObject, Priority priority, Delegate d, params object[] args);

        Task BeginInvoke(Priority priority, Delegate d, params object[] args);

        Task BeginInvoke(object dispatcherObject, Priority priority, Delegate d, params object[] args);
    }
}
