using ImportSupport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using System;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Defines an executor that is able to execute an <see cref="IImportMethod"/>
    /// within an isolated sandbox.
    /// </summary>
    public class ImportMethodExecutor : IImportMethodExecutor
    {
        private readonly IImportMethodProvider provider;
        private readonly IProxyFactory proxyFactory;
        private readonly IProtectedFileOperations fileOperations;
        private readonly ISandboxBuilder sandboxBuilder;
        private readonly ILog log;

        /// <summary>
        /// Gets a new instance of the <see cref="ImportMethodExecutor"/> class.
        /// </summary>
        /// <param name="provider">
        /// An <see cref="IImportMethodProvider"/>.
        /// </param>
        /// <param name="proxyFactory">
        /// An <see cref="IProxyFactory"/>.
        /// </param>
        /// <param name="fileOperations">
        /// An <see cref="IProtectedFileOperations"/>.
        /// </param>
        /// <param name="sandboxBuilder">
        /// an <see cref="ISandboxBuilder"/>.
        /// </param>
        /// <param name="log">
        /// An <see cref="ILog"/>.
        /// </param>
        public ImportMethodExecutor(IImportMethodProvider provider, IProxyFactory proxyFactory, IProtectedFileOperations fileOperations, ISandboxBuilder sandboxBuilder, ILog log)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.proxyFactory = proxyFactory ?? throw new ArgumentNullException(nameof(proxyFactory));
            this.fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            this.sandboxBuilder = sandboxBuilder ?? throw new ArgumentNullException(nameof(sandboxBuilder));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IImportMethodProvider Provider
        {
            get
            {
                return this.provider;
            }
        }

        private IProxyFactory ProxyFactory
        {
            get
            {
                return this.proxyFactory;
            }
        }

        private IProtectedFileOperations FileOperations
        {
            get
            {
                return this.fileOperations;
            }
        }

        private ISandboxBuilder SandboxBuilder
        {
            get
            {
                return this.sandboxBuilder;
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
        /// Executes an <see cref="IImportMethod"/>.
        /// </summary>
        /// <param name="source">
        /// The <see cref="ImportSource"/>.
        /// </param>
        /// <param name="method">
        /// The <see cref="IImportMethodRef"/>.
        /// </param>
        /// <param name="context">
        /// The <see cref="IImportContext"/>.
        /// </param>
        /// <returns>
        /// The result of the executed import method.
        /// </returns>
        public IImportResult Execute(ImportSource source, IImportMethodRef method, IImportContext context)
        {
            // The sandbox must outlive the proxy call, because the package file is written inside
            // it. GetResult must run before both usings dispose, since unpacking reads that file
            // back.
            using (var sandbox = this.SandboxBuilder.Build(null))
            using (var proxy = this.ProxyFactory.Create<ImportHost>(null, new object[] { this.Provider, sandbox, this.FileOperations, this.Log }))
            {
                var package = proxy.Instance.RunImport(method, source, context);

                // Reads the packed data back while the sandbox still exists; returning the package
                // and unpacking later would find it disposed.
                return package.GetResult();
            }
        }
    }
}
