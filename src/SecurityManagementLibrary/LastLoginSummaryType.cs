using NormeRex.PlugIns.Interfaces.Security;

namespace SecurityManagementLibrary
{
	/// <summary>
	/// Defines the summary type of last logaccess summary
	/// </summary>
	enum LastLoginSummaryType
	{
		/// <summary>
		/// Defines that the entry did not have any set log access summary yet
		/// </summary>
		First,

		/// <summary>
		/// Defines that last access resulted in account lockout
		/// </summary>
		Locked,

		/// <summary>
		/// Defines that last access resulted in failed log in (invalid password entered or such)
		/// </summary>
		Failed,

		/// <summary>
		/// Defines that last access resulted in successful log in
		/// </summary>
		Succeeded
	};
}
