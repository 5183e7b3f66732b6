using NormeRex.Data.Import;
using NormeRex.Data.Roslyn;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Describes an instance that can provide import method settings appropriate for script import.
    /// </summary>
    public interface IScriptImportSettingsProvider
    {
        /// <summary>
        /// Gets import settings for the desired import type.
        /// </summary>
        /// <param name="type">The desired import type.</param>
        /// <returns>Requested settings, or null if not defined.</returns>
        ImportMethodSettings GetSettings(EventDestinationType type);
    }
}
