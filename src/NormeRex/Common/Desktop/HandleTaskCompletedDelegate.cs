/*
 * Asynchronous callback that takes a handle of type T and returns an awaitable Task.
 */
using System.Threading.Tasks;

namespace NormeRex.Common.Desktop {
    public delegate Task HandleTaskCompletedDelegate<in T>(T handle);
}
