using System;
using System.Collections.Generic;
using System.IO;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Provides a cross-appdomain IFile implementation that can be used to share files between
    /// a partially trusted appdomain and a fully trusted appdomain.
    /// </summary>
    public class ProtectedImportFile: MarshalByRefObject, IImportFile
    {
        /// <summary>
        /// All access to the underlying file goes through operations.Execute, so work crosses into
        /// the trusted side instead of touching the file directly.
        /// </summary>
        private readonly IFile file;
        private readonly IProtectedFileOperations operations;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtectedImportFile"/> class.
        /// </summary>
        public ProtectedImportFile(IFile file, IProtectedFileOperations operations)
        {
            this.file = file ?? throw new ArgumentNullException("file");
            this.operations = operations ?? throw new ArgumentNullException("operations");
        }

        /// <summary>
        /// Gets the file instance.
        /// </summary>
        private IFile File => file;
        
        /// <summary>
        /// Gets the file operations instance.
        /// </summary>
        private IProtectedFileOperations Operations => operations;

        /// <inheritdoc />
        public string Path => File.Path;

        /// <inheritdoc />
        public string MainFileName
        {
            // Works purely on the path string and does not touch the file system or the operations
            // object.
            get { return System.IO.Path.GetFileNameWithoutExtension(Path); }
        }

        /// <inheritdoc />
        public DateTime CreatedDate => Info(i => i.CreationTime);

        /// <inheritdoc />
        public DateTime ModifiedDate => Info(i => i.LastWriteTime);

        /// <inheritdoc />
        public bool Exists => Operations.FileExists(Path);

        /// <inheritdoc />
        protected virtual string Extension => System.IO.Path.GetExtension(Path);

        /// <inheritdoc />
        public virtual Stream OpenRead()
        {
            // Copies the whole file into memory inside Execute, so the returned stream stays
            // usable after the source stream is closed. Large files are held fully in memory.
            return Operations.Execute(
                f =>
                {
                    using (var stream = f.OpenRead())
                    {
                        var result = new MemoryStream();
                        stream.CopyTo(result);
                        // Rewinds so the caller reads from the start. Without this, the stream
                        // would sit at its end and read as empty.
                        var x = result.Seek(0, SeekOrigin.Begin);
                        return result;
                    }
                },
                File);
        }
        
        /// <inheritdoc />
        public IFile WriteTo(IFolder folder)
        {
            // Runs against the target folder, not the source file. A unique name avoids
            // overwriting an existing file, and it uses Extension so subclasses can change the
            // written file type.
            return Operations.Execute(f =>
            {
                var file = f.GetUniqueFile(System.IO.Path.GetFileNameWithoutExtension(Path), Extension, true);
                // Calls the virtual OpenRead, so a subclass's converted content is what gets
                // written.
                using (var src = OpenRead())
                using (var dest = file.Create())
                {
                    src.CopyTo(dest);
                    return file;
                }
            },
            folder);
        }

        /// <summary>
        /// Returns the information using the specified function.
        /// </summary>
        private T Info<T>(Func<FileInfo, T> func)
        {
            // File dates are read inside Execute so FileInfo is built on the trusted side.
            return Operations.Execute(f => func(new FileInfo(f.Path)), File);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Path;
        }
    }
}
