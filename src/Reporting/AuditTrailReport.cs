namespace Reporting
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using NormeRex.PlugIns;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;

    /// <summary>
    /// A log view model based on audit trail data.
    /// </summary>
    internal class AuditTrailReport : LogViewModelBase<AuditTrailViewModel, AuditTrail>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditTrailReport" /> class.
        /// </summary>
        /// <param name="container">The dependency injection container.</param>
        public AuditTrailReport(IDependencyContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// Gets the type of log console for which this content provider should service.
        /// </summary>
        protected override LogConsoleType LogConsoleType => LogConsoleType.AuditTrail;

        /// <summary>
        /// Gets the name of the group to which to add a single filter showing all data with names, rather than operations,
        /// suitable for including in a data report.
        /// </summary>
        protected override string FilterContentGroupName => "Data";

        /// <summary>
        /// Creates the table builder used to export the items.
        /// </summary>
        /// <returns>A <see cref="ReportTableBuilder{AuditTrailViewModel}" /> for the audit trail items.</returns>
        protected override ReportTableBuilder<AuditTrailViewModel> CreateItemCollection()
        {
            // A new builder is returned on each call, so exports share no table state.
            return new SimpleLogExporter();
        }

        /// <summary>
        /// Asynchronously gets the underlying audit trail.
        /// </summary>
        /// <returns>A <see cref="Task" /> for retrieving the underlying audit trail.</returns>
        protected override async Task<AuditTrail> GetSecurityLogAsync()
        {
            // Read from the console's log in the background, as the login log view reads its log.
            return await LoadSecurityLogAsync<AuditTrail>();
        }

        /// <summary>
        /// Gets an enumerable collection of view models for all entries from the audit trail.
        /// </summary>
        /// <returns>An enumerable collection of <see cref="AuditTrailViewModel" />.</returns>
        protected override IEnumerable<AuditTrailViewModel> GetOperationItems()
        {
            // OfType drops operations of any other type and any nulls. The query is lazy, so each
            // enumeration creates fresh view models.
            var entries = SecurityLog.LogOperations
                .OfType<AuditTrailEntry>()
                .Select(item => new AuditTrailViewModel(item));

            return entries;
        }

        /// <summary>
        /// Gets the underlying audit trail with all members of the items included.
        /// </summary>
        /// <param name="hasNamesIncluded">When <see langword="true" />, includes the users and timestamp names.</param>
        /// <returns>A copy of the audit trail with names propagated, if
        /// <paramref name="hasNamesIncluded" /> is <see langword="true" />.</returns>
        protected override AuditTrail BuildLoginLog(bool hasNamesIncluded)
        {
            // With names included, the same audit trail instance is returned, not a copy, so
            // changes to it reach the loaded log.
            if (hasNamesIncluded)
            {
                return SecurityLog;
            }

            // Otherwise a new trail is built from the data models behind the current Operations,
            // with only Entry set.
            return new AuditTrail
            {
                Entry = this.Operations.Select(item => item.DataModel).ToArray()
            };
        }
    }
}
