/*
 * Abstract base for import scenario enumerators that checks and holds an import method provider, a
 * log and an import configuration, and exposes them to subclasses through protected properties.
 * Subclasses supply Current, MoveNext and Reset. MoveNext takes the import result by reference, so
 * an implementation can both read the caller's result and replace it.
 */
using System;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Logging;

namespace ImportSupport
{
    internal abstract class ImportScenarioEnumeratorBase : IImportScenarioEnumerator
    {
        private readonly IImportMethodProvider provider;
        private readonly ILog log;
        private readonly ImportConfiguration configuration;

        /// <summary>
        /// Throws ArgumentNullException for any null argument, so derived classes can use Provider,
        /// Log and Configuration without their own null checks.
        /// </summary>
        protected ImportScenarioEnumeratorBase(IImportMethodProvider provider, ILog log, ImportConfiguration configuration)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        protected IImportMethodProvider Provider => provider;

        protected ILog Log => log;

        protected ImportConfiguration Configuration => configuration;

        public abstract ImportScenario Current { get; }
        
        public abstract bool MoveNext(ref NormeRex.PlugIns.ImportMethod.IImportResult result);

        public abstract void Reset();
    }
}
