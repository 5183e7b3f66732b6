using System;

namespace NormeRex.PlugIns.IO
{
    /// <summary>
    /// A folder that can be disposed.
    /// </summary>
    public interface ISandbox : IFolder, IDisposable
    {
        /// <summary>
        /// Creates a new path inside the sandbox with the given extension, optionally in a
        /// subdirectory.
        /// </summary>
        string GeneratePath(string fileExtension, string subDirectory = null);

        string Root { get; }
        ISandbox CreateNested(string name = null);

    }

    public interface ISandboxBuilder
    {
        /// <summary>
        /// Builds the sandbox folder
        /// </summary>
        /// <param name="customRoot">
        /// Allows an optional CUSTOM root to force a certain folder hierarchy or value
        /// but will use, alth, the well-known sandbox-names (Guid)
        /// </param>
        ISandbox Build(string customRoot = null);
    }
}
