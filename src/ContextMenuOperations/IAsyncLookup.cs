using System.Threading.Tasks;

namespace ContextMenuOperations
{
    /// <summary>
    /// One context-menu operation, run on the file the shell passed.
    /// </summary>
    internal interface IAsyncLookup
    {
        Task<OperationResult> LookupAsync(string targetPath);
    }
}
