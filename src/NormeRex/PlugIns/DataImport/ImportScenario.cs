using NormeRex.Data.Import;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Pairs a method with the settings for one import attempt. Neither argument is null-checked,
    /// so callers must supply both.
    /// </summary>
    public class ImportScenario
    {
        private readonly IImportMethodRef method;
        private readonly ImportMethodSettings settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportScenario"/> class.
        /// </summary>
        public ImportScenario(IImportMethodRef method, ImportMethodSettings settings)
        {
            this.method = method;
            this.settings = settings;
        }

        /// <summary>
        /// Gets the method to use to import the newly-selected data.
        /// </summary>
        public IImportMethodRef Method => method;

        /// <summary>
        /// Gets the settings to use to when importing the newly-selected data.
        /// </summary>
        public ImportMethodSettings Settings => settings;

        /// <summary>
        /// The scenario of no method and no settings, current once an enumeration has ended.
        /// </summary>
        public static readonly ImportScenario Empty = new ImportScenario(null, null);
    }
}
