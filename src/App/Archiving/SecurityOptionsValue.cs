/*
 * Mutable value type implementing ISecurityOptions with eleven auto-properties. Assigning it
 * copies every setting. A default instance holds false, zero and null.
 */
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
	internal struct SecurityOptionsValue : ISecurityOptions
	{
		public bool SynchronizeMultipleProcesses { get; set; }

		public int FailedLoginAttemptsCount { get; set; }

		public int SessionDuration { get; set; }

		public int PasswordHistoryCount { get; set; }

		public int PasswordAging { get; set; }

		public int PasswordMinLength { get; set; }

		public bool EncryptPassword { get; set; }

		public string EncryptionKey { get; set; }

		public string AuthenticationControllerAssemblyName { get; set; }

		public bool RefreshUsersOnAppLaunch { get; set; }

		public bool RefreshUsersOnSMLaunch { get; set; }
	}
}
