using System;
using NormeRex.Data.Xml;

namespace NormeRex.QualityControl
{
    /// <summary>
    /// Extension helpers over ObservationSettings used when laying out report pages.
    /// </summary>
    public static class ObservationSettingsExtensions
    {
        /// <summary>
        /// Gets the sheet name.
        /// </summary>
        /// <param name="observationSettings">The observation settings.</param>
        /// <param name="observationsArrangement">The observations arrangement.</param>
        /// <returns>The name of the report sheet used to print out results of this observation.</returns>
        public static string GetSheetName(this ObservationSettings observationSettings, ObservationsArrangement observationsArrangement)
        {
            if (observationsArrangement == ObservationsArrangement.OneObservationPerPage)
            {
                // If the report is arranged by placing each observation on a separate page,
                // the page will be named after the observation's name. However, if a user
                // has it specified, we still prefer that the name be set by the sheet name
                // property.
                return string.IsNullOrEmpty(observationSettings.SheetName) ? observationSettings.Name : observationSettings.SheetName;
            }

            // Outside the one-per-page arrangement only an explicit sheet name is used, so this
            // may return null or empty when none is set.
            return observationSettings.SheetName;
        }
    }

    /// <summary>
    /// Quality control configuration.
    /// </summary>
    public class QcConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QcConfiguration"/> class.
        /// </summary>
        /// <param name="isReportStyled">
        /// Indicates whether report's observations should be styled based on their step value.
        /// </param>
        public QcConfiguration(bool isReportStyled)
        {
            // Immutable once built; the flag later decides both page breaks and whether the
            // report's own arrangement is honoured.
            IsReportStyled = isReportStyled;
        }

        /// <summary>
        /// Gets value indicating whether report's observations should be styled based on their step value.
        /// </summary>
        public bool IsReportStyled { get; }
    }

    /// <summary>
    /// Quality control file reference.
    /// </summary>
    public class QualityControlFileReference
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QualityControlFileReference"/> class.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="name">The file name.</param>
        /// <param name="timestamp">The file timestamp.</param>
        public QualityControlFileReference(string path, string name, DateTime timestamp)
        {
            // Values are stored as given with no null or range checks, so callers must supply a
            // usable path and name.
            Path = path;
            Name = name;
            Timestamp = timestamp;
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string Name { get;  }

        /// <summary>
        /// Gets the file timestamp.
        /// </summary>
        public DateTime Timestamp { get; }
    }
}
