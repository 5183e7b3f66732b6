/*
 * Answers package export queries for a protocol being built in a wizard step. Only the protocol
 * file name base comes from the step, as the builder's name. The file path config list is an empty
 * sequence, and every other member returns null.
 */
using NormeRex.PlugIns.Interfaces.Desktop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImportWizard
{
    class PackageExports : IAssayPackageExports
    {
        private readonly ProtocolWizardStep context;

        public PackageExports(ProtocolWizardStep context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public string GetProtocolFileNameBase()
        {
            // Reads the builder's name on each call, so it reflects renames made after
            // construction.
            return context.Builder.Name;
        }

        public string GetProtocolFileName()
        {
            return null;
        }

        public string GetResultsFileNameBase()
        {
            return null;
        }

        public string GetResultsFileName()
        {
            return null;
        }

        public string GetNormeRexDesktopVersion()
        {
            return null;
        }

        public string GetNextCalculatedVersionNumber()
        {
            return null;
        }

        public IEnumerable<string> GetFilePathConfigPaths()
        {
            // Returns an empty sequence rather than null, so callers can enumerate it without a
            // null check.
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetResultsExportConfigPaths()
        {
            return null;
        }

        public string GetProtocolName()
        {
            return null;
        }

        public string MainResultsFilename => null;

        public string MainResultsPath => null;
    }
}
