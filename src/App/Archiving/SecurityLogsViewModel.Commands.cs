namespace App.Archiving
{
    internal partial class SecurityLogsViewModel
    {
        /// <summary>
        /// The audit trail can be opened when one was resolved (as the older console's command).
        /// </summary>
        private bool CanOpenAuditTrail()
        {
            return AuditTrail != null;
        }

        /// <summary>
        /// The login log can be opened when one was resolved.
        /// </summary>
        private bool CanOpenLoginLog()
        {
            return LogInLog != null;
        }
    }
}
