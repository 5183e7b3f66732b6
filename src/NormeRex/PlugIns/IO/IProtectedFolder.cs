/*
 * Pairs a folder with file operations and adds ways to run delegates that take no path.
 */
using System;

namespace NormeRex.PlugIns.IO
{
    public interface IProtectedFolder : IProtectedFileOperations
    {
        IFolder Folder { get; }

        void Execute(Action action);
        TResult Execute<TResult>(Func<TResult> func);
    }
}
