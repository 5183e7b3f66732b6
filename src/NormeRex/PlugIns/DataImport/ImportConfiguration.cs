using System;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Immutable description of how an import should run. A null ImportMethod means no method is
    /// fixed, and only then does TryAllOnError apply.
    /// </summary>
    public class ImportConfiguration
    {
        private readonly NormeRex.Data.Xml.ImportMethod? importMethod;
        private readonly bool tryAllOnError;
        private readonly ImportMethodSettings settings;

        /// <summary>
        /// Uses the default settings. The method is always set here, so tryAllOnError has no effect
        /// through this overload.
        /// </summary>
        public ImportConfiguration(NormeRex.Data.Xml.ImportMethod method, bool tryAllOnError = false)
            : this(method, ImportMethodSettings.Default, tryAllOnError)
        { }

        public ImportConfiguration(NormeRex.Data.Xml.ImportMethod? importMethod, ImportMethodSettings settings, bool tryAllOnError = false)
        {
            this.importMethod = importMethod;
            // Settings may not be null, but importMethod may.
            this.settings = settings ?? throw new ArgumentNullException("settings");
            this.tryAllOnError = tryAllOnError;
        }

        /// <summary>
        /// Gets the specific import method to use.
        /// </summary>
        public NormeRex.Data.Xml.ImportMethod? ImportMethod => importMethod;

        /// <summary>
        /// Gets a value indicating whether to try another method when the import fails instead of aborting with an error.
        /// Note that this setting is only used when <see cref="ImportMethod"/> is <c>null</c>.
        /// </summary>
        public bool TryAllOnError => tryAllOnError;

        /// <summary>
        /// Gets the settings to use.
        /// </summary>
        public ImportMethodSettings Settings => settings;
    }
}
