/*
 * Asynchronous factory with no arguments whose Task yields a handle of type T.
 */
using System.Threading.Tasks;

namespace NormeRex.Common.Desktop {
    public delegate Task<T> HandleTaskStartedDelegate<T>();
}
