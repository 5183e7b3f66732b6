/*
 * Adapts the generic log base to login logs: it loads the login log asynchronously, wraps each
 * login operation in a view model, and supplies an audit exporter as the item collection. When
 * asked, it rebuilds a login log from the current items' data models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using NormeRex.PlugIns;
using NormeRex.Security.Common.UI;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Logs;
using NormeRex.Types;

namespace Reporting
{
	// The global namespace LoginLog (of another part) would hide the model type.
	using LoginLog = NormeRex.Security.Data.Models.LoginLog;

	internal class LoginLogProvider : LogViewModelBase<LoginLogViewModel, LoginLog>
	{
		#region Construction and Destruction

		public LoginLogProvider (IDependencyContainer dependencyContainer)
			: base(dependencyContainer)
			{
			}

		#endregion

		protected override LogConsoleType LogConsoleType => LogConsoleType.LoginLog;
		protected override ReportTableBuilder<LoginLogViewModel> CreateItemCollection ()
		{
			return new AuditLogExporter();
		}
		protected override async Task<LoginLog> GetSecurityLogAsync ()
		{
			return await LoadSecurityLogAsync<LoginLog>();
		}

		protected override string FilterContentGroupName => "Description";

		protected override IEnumerable<LoginLogViewModel> GetOperationItems ()
		{
			// OfType keeps only LoginLogOperation entries, so any other operation kind in
			// LogOperations is skipped, not cast.
			return SecurityLog.LogOperations.OfType<LoginLogOperation>().Select(a => new LoginLogViewModel(a));
		}
		protected override LoginLog BuildLoginLog (bool isInitialLog)
		{
			// The initial request returns the loaded SecurityLog instance itself, not a copy.
			if (isInitialLog)
				return SecurityLog;

			// Only Operation is set, as an array taken from the items in Operations order; other
			// properties keep their defaults.
			var securityLoginLog = new LoginLog
			{
				Operation = Operations.Select(a => a.DataModel).ToArray()
			};
			return securityLoginLog;
		}
	}
}
