/*
 * Runs a progress notification synchronously or asynchronously, each returning an IDisposable and
 * taking an optional immediately flag.
 */
using System;
using System.Threading.Tasks;

namespace NormeRex.Common.Desktop {
    public interface IProgressNotification {
        IDisposable Run(bool immediately = false);
        Task<IDisposable> RunAsync(bool immediately = false);
    }
}
