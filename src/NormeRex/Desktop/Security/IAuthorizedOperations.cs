/*
 * Operation permission checks and audit trail entries, on top of the IsEnabled state inherited
 * from ISecurityState.
 */
namespace NormeRex.Desktop.Security
{
    public interface IAuthorizedOperations : ISecurityState
    {
        /// <summary>
        /// Both flags are optional and default to false when omitted.
        /// </summary>
        bool CanPerformOperation(Operation operation, bool addToAuditTrail = false, bool showNotifications = false);
        void AddAuditTrailEntryOperation(string type, string description);
        void AddAuditTrailEntryOperation(Operation op);
        void AddAuditTrailEntryOperation(Operation op, string description);
    }
}
