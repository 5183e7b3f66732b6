/*
 * Runs one import method for a caller that reaches this object through a proxy. The executor
 * creates it with a proxy factory, passes the provider, sandbox, protected file operations and log
 * as constructor arguments, and then calls RunImport. RunImport has the provider create the
 * plug-in and wraps each source file in a ProtectedImportFile bound to the file operations. It
 * then calls Import or ImportMultipleFiles, depending on whether the source is single. The result
 * is logged and returned inside an ImportResultPackage tied to the same sandbox.
 */
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using System;
using System.Linq;

namespace ImportSupport
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another application domain reach this
    /// instance by reference.
    /// </summary>
    internal class ImportHost : MarshalByRefObject
    {
        private readonly IImportMethodProvider provider;
        private readonly ISandbox sandbox;
        private readonly IProtectedFileOperations fileOperations;
        private readonly ILog log;

        public ImportHost(IImportMethodProvider provider, ISandbox sandbox, IProtectedFileOperations fileOperations, ILog log)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
            this.fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            this.log = log ?? throw new ArgumentNullException(nameof(log));

            log.SetApplicationName("ImportProxy");
        }

        private IImportMethodProvider Provider
        {
            get
            {
                return this.provider;
            }
        }

        private ISandbox Sandbox
        {
            get
            {
                return this.sandbox;
            }
        }

        private IProtectedFileOperations FileOperations
        {
            get
            {
                return this.fileOperations;
            }
        }

        private ILog Log
        {
            get
            {
                return this.log;
            }
        }

        /// <summary>
        /// Logging happens only after the import returns; if the plug-in throws, nothing is logged
        /// here and the exception propagates to the caller.
        /// </summary>
        public ImportResultPackage RunImport(IImportMethodRef methodRef, ImportSource source, IImportContext context)
        {
            var result = this.Invoke(methodRef, source, context);

            this.Log.Debug($"{methodRef.TypeName} import completed. " + $"Is success: {result.Success}. Error message: {result.ErrorMessage}", null);

            return new ImportResultPackage(result, this.Sandbox);
        }

        private IImportResult Invoke(IImportMethodRef methodRef, ImportSource source, IImportContext context)
        {
            var method = this.Create(methodRef);

            if (!source.IsSingle)
            {
                // ToArray wraps every file before the method runs; an empty enumeration still
                // reaches ImportMultipleFiles as an empty array.
                var files = source.EnumerateFiles().Select(this.Create).ToArray();

                return method.ImportMultipleFiles(files, context);
            }
            else
            {
                return method.Import(this.Create(source.File), context);
            }
        }

        private ProtectedImportFile Create(IFile file)
        {
            return new ProtectedImportFile(file, this.FileOperations);
        }

        private IImportMethod Create(IImportMethodRef methodRef)
        {
            return this.Provider.Create(methodRef);
        }
    }
}
