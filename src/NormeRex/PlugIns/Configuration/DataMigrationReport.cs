/*
 * Holds the outcome of a data migration, which cannot change once it is created. Success sets no
 * error flags and a null message, WithErrors sets HasErrors but not IsFatal, and Failure sets
 * both, so IsFatal never holds without HasErrors.
 */
namespace NormeRex.PlugIns.Configuration
{
    public class DataMigrationReport
    {
        private readonly bool failed;
        private readonly bool isFatal;
        private readonly string message;

        /// <summary>
        /// Private, so the three static factories below are the only way to set the flags and the
        /// message.
        /// </summary>
        private DataMigrationReport(
          bool failed,
          string message,
          bool isFatal)
        {
            this.failed = failed;
            this.message = message;
            this.isFatal = isFatal;
        }

        public bool HasErrors => this.failed;

        public bool IsFatal => this.isFatal;

        public string ErrorMessage => this.message;

        public static DataMigrationReport Success() => new DataMigrationReport(false, null, false);

        public static DataMigrationReport WithErrors(
          string errorMessage)
        {
            return new DataMigrationReport(true, errorMessage, false);
        }

        public static DataMigrationReport Failure(
          string errorMessage)
        {
            return new DataMigrationReport(true, errorMessage, true);
        }
    }
}
