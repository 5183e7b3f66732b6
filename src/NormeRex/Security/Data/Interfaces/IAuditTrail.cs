namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface of the audit trail log
    /// </summary>
    public interface IAuditTrail: ISecurityLog
    {
        /// <summary>
        /// Adds a record entry to the audit trail log
        /// </summary>
        /// <param name="type">Operation type</param>
        /// <param name="message">Description</param>
        void AddEntry(string userName, string userId, string type, string message);
    }
}
