/*
 * Equality comparer for security options that checks nine settings. It ignores
 * SynchronizeMultipleProcesses and AuthenticationControllerAssemblyName, so options that differ
 * only in those two compare equal. GetHashCode mixes the same nine members, which keeps equal
 * options at equal hashes as dictionaries and sets require. Instance gives one shared comparer to
 * reuse.
 */
using System.Collections.Generic;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.UserManagement.Helpers
{
	public class CustomizableSecurityOptionsComparer : IEqualityComparer<ISecurityOptions>
	{
		public CustomizableSecurityOptionsComparer()
		{
		}

		private static readonly CustomizableSecurityOptionsComparer _instance = new CustomizableSecurityOptionsComparer();

		public static CustomizableSecurityOptionsComparer Instance => _instance;

		public bool Equals(ISecurityOptions obj1, ISecurityOptions obj2)
		{
			// Any null argument gives false, even when both arguments are null.
			if (obj1 == null || obj2 == null)
				return false;

			return obj1.EncryptPassword == obj2.EncryptPassword &&
				   obj1.EncryptionKey == obj2.EncryptionKey &&
				   obj1.FailedLoginAttemptsCount == obj2.FailedLoginAttemptsCount &&
				   obj1.PasswordAging == obj2.PasswordAging &&
				   obj1.PasswordHistoryCount == obj2.PasswordHistoryCount &&
				   obj1.SessionDuration == obj2.SessionDuration &&
				   obj1.RefreshUsersOnAppLaunch == obj2.RefreshUsersOnAppLaunch &&
				   obj1.RefreshUsersOnSMLaunch == obj2.RefreshUsersOnSMLaunch &&
				   obj1.PasswordMinLength == obj2.PasswordMinLength;
		}

		public int GetHashCode(ISecurityOptions obj)
		{
			// The multiply-by-31 chain may overflow, and unchecked makes it wrap instead of
			// throwing. For example, it starts at 17, then 17 * 31 + Hash(EncryptPassword).
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + Hash(obj.EncryptPassword);
				hash = hash * 31 + Hash(obj.EncryptionKey);
				hash = hash * 31 + Hash(obj.FailedLoginAttemptsCount);
				hash = hash * 31 + Hash(obj.PasswordAging);
				hash = hash * 31 + Hash(obj.PasswordHistoryCount);
				hash = hash * 31 + Hash(obj.SessionDuration);
				hash = hash * 31 + Hash(obj.RefreshUsersOnAppLaunch);
				hash = hash * 31 + Hash(obj.RefreshUsersOnSMLaunch);
				hash = hash * 31 + Hash(obj.PasswordMinLength);
				return hash;
			}
		}

		private static int Hash<T>(T value)
		{
			// The default comparer hashes a null EncryptionKey to 0 rather than throwing.
			return EqualityComparer<T>.Default.GetHashCode(value);
		}
	}
}
