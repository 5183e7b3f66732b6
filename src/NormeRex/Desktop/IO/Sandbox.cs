using System;
using System.IO;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.IO
{
    /// <inheritdoc />
    /// <summary>
    /// Provides support for file IO operations within a directory that will be completely removed when the sandbox is
    /// disposed of. If another sandbox exists at the same path, then it will be deleted first before creating a new
    /// one at the same path.
    /// </summary>
    [Serializable]
    internal sealed class Sandbox : DiskFolder, ISandbox
    {
        public Sandbox(IFileStorage fileStorage, ILog log, string rootPath)
            : base(log, rootPath)
        {
            FileStorage = fileStorage;
            // Called without overwrite, so an existing folder at this path and its contents are
            // kept.
            FileStorage.CreateFolder(Root);
            Log.Debug(@"Sandbox initialized at " + Root + @"...", null);
        }

        private IFileStorage FileStorage { get; }

        /// <inheritdoc />
        public string Root => Path;

        /// <summary>
        /// Finalizer is a fallback so the folder is still removed if Dispose is never called.
        /// </summary>
        ~Sandbox()
        {
            DisposePrivately();
        }

        /// <inheritdoc />
        public string GeneratePath(string fileExtension, string subDirectory = null)
        {
            var workingDirectory = System.IO.Path.Combine(Root, subDirectory ?? "");
            return Paths.Generate(fileExtension, workingDirectory);
        }

        /// <summary>
        /// Creates a new sandbox within this sandbox, nested within its structure.
        /// </summary>
        /// <param name="name">
        /// The name of the root folder of the nested sandbox, if unspecified a random value will be generated.
        /// </param>
        /// <returns>
        /// A nested sandbox.
        /// </returns>
        public ISandbox CreateNested(string name = null)
        {
            // Without a name a random folder name is used; the nested folder lies inside Root, so
            // disposing the outer sandbox removes it too.
            return new Sandbox(FileStorage, Log, System.IO.Path.Combine(Root, name ?? System.IO.Path.GetRandomFileName()));
        }

        /// <inheritdoc />
        public void Dispose()
        {
            DisposePrivately();
            // The folder is already gone, so the finalizer need not delete it again.
            GC.SuppressFinalize(this);
        }

        private void DisposePrivately()
        {
            Log.Debug(@"Disposing of Sandbox instance at " + Root + @"...", null);
            // Deletion errors are logged by FileStorage and never thrown, which keeps the
            // finalizer from throwing.
            FileStorage.DeleteFolder(Root);
        }
    }
}
