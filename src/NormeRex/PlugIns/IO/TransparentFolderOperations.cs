/*
 * Adds a fixed folder to the pass-through operations and runs parameterless actions and functions
 * directly, with no catching.
 */
using System;

namespace NormeRex.PlugIns.IO
{
    [Serializable]
    internal class TransparentFolderOperations : TransparentFileOperations, IProtectedFolder
    {
        public TransparentFolderOperations(IFolder folder)
        {
            Folder = folder;
        }

        #region Implementation of IProtectedFolder

        /// <summary>
        /// Set once by the constructor and never changed afterwards.
        /// </summary>
        public IFolder Folder { get; }

        public void Execute(Action action)
        {
            action();
        }

        public TResult Execute<TResult>(Func<TResult> func)
        {
            return func();
        }

        #endregion
    }

}
