using NormeRex.Data;

namespace NormeRex.ImportMethods
{
    /// <summary>
    /// The <see cref="NormeRex.PlugIns.ImportMethod.ContentValidationResult"/> results.
    /// </summary>
    public class ContentValidationResult
    {
        readonly bool success;
        readonly NormeRex.Data.SupportedMeasurements actualMeasurements;

        /// <summary>
        /// Private so results are only built through Success or Failed, which keep the flag and
        /// measurements consistent.
        /// </summary>
        private ContentValidationResult(bool success, NormeRex.Data.SupportedMeasurements actualMeasurements)
        {
            this.success = success;
            this.actualMeasurements = actualMeasurements;
        }

        /// <summary>
        /// Gets a flag indicating if the content validation was successful.
        /// </summary>
        public bool IsSuccess => success;

        /// <summary>
        /// Gets the actual measurements that are calculated for this file.
        /// </summary>
        public NormeRex.Data.SupportedMeasurements ActualMeasurements => actualMeasurements;

        /// <summary>
        /// Returns the <see cref="ContentValidationResult"/> for a successful file result.
        /// </summary>
        public static ContentValidationResult Success(NormeRex.Data.SupportedMeasurements requiredMeasurements)
        {
            // The measurements given are reported back unchanged as the actual measurements.
            return new ContentValidationResult(
                success: true,
                actualMeasurements: requiredMeasurements);
        }

        /// <summary>
        /// Gets the <see cref="ContentValidationResult"/> for a failed file result.
        /// This does not currently return any error message because the host will handle all error messages.
        /// </summary>
        public static ContentValidationResult Failed()
        {
            // A failure always reports no measurements.
            return new ContentValidationResult(
                success: false,
                actualMeasurements: NormeRex.Data.SupportedMeasurements.None);
        }
    }
}
