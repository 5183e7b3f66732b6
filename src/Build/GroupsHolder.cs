using System.Collections.Generic;

namespace Build
{
	/// <summary>
	/// The one group set shared by the known notifications that belong to no group: it is empty, so
	/// clearing a group (Calculation, ResetReportTemplate, ...) never removes them.
	/// </summary>
	internal static class GroupsHolder
	{
		public static readonly IReadOnlyList<string> Groups = new string[0];
	}
}
