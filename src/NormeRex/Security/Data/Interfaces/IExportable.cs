namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to a single log entity to be stored in text form
    /// </summary>
    public interface IExportable
    {
        /// <summary>
        /// Returns XML representation of the record
        /// </summary>
        string ToXML();

        /// <summary>
        /// Returns CSV representation of the record
        /// </summary>
        string ToCSV();
    }
}
