/*
 * Holds the credentials used for impersonation. ImpersonationAccount is an immutable set of user
 * name, password, domain and logon type, compared by value over all four. ImpersonationSettings
 * adds a UseImpersonation switch, which equality and hashing ignore.
 */
namespace NormeRex.PlugIns
{
	using System;
	using System.Xml.Serialization;


	[Serializable]
	public class ImpersonationAccount : IEquatable<ImpersonationAccount>
	{
		public ImpersonationAccount(string userName, string password, string domain = ".", LogonType logonType = LogonType.Interactive)
		{
			UserName = userName;
			Password = password;
			Domain = domain;
			LogonType = logonType;
		}

		/// <summary>
		/// Returns a new instance on each call, and IsEmpty is true for it because UserName is
		/// empty.
		/// </summary>
		public static ImpersonationAccount Empty => new ImpersonationAccount(string.Empty, string.Empty, string.Empty);

		public string UserName { get; }

		public string Password { get; }

		public string Domain { get; }

		public LogonType LogonType { get; }

		[XmlIgnore]
		public bool IsEmpty => string.IsNullOrEmpty(UserName);

		public bool Equals(ImpersonationAccount other)
		{
			if (other is null) return false;
			if (ReferenceEquals(this, other)) return true;

			return
				UserName == other.UserName &&
				Password == other.Password &&
				Domain == other.Domain &&
				LogonType == other.LogonType;
		}

		public override bool Equals(object obj)
		{
			if (obj is null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Because of the exact-type check, an ImpersonationSettings never equals a plain
			// ImpersonationAccount through this overload, though the typed Equals above can return
			// true for the same pair.
			if (obj.GetType() != GetType()) return false;

			return Equals((ImpersonationAccount)obj);
		}

		public override int GetHashCode()
		{

			int hashCode = (UserName != null ? UserName.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ (Password != null ? Password.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ (Domain != null ? Domain.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ ((int)LogonType);

			return hashCode;
		}
	}


	[Serializable]
	public class ImpersonationSettings : ImpersonationAccount
	{
		/// <summary>
		/// Passes a null user name and password, so the domain becomes ".", the logon type becomes
		/// Interactive, UseImpersonation is false and IsEmpty is true.
		/// </summary>
		public ImpersonationSettings() : base(default, default)
		{
		}

		public ImpersonationSettings(bool useImpersonation, string userName, string password, string domain = ".", LogonType logonType = LogonType.Interactive)
			: base(userName, password, domain, logonType)
		{
			UseImpersonation = useImpersonation;
		}

		public bool UseImpersonation { get; }
	}
}
