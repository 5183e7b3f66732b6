/*
 * Manages users and groups through the WinNT directory provider of System.DirectoryServices: it
 * lists a group's members, looks up a user, tests group membership and adds a user to a group.
 * Each operation binds a root DirectoryEntry for a domain or the local machine through
 * GetDirectoryEntry, finds a child by name and schema class, then calls a directory method
 * ("members", "isMember" or "Add") through Invoke. Member listing is lazy, and each member entry
 * is disposed right after it is parsed. GetGroupMembers and FindIdentity log their failures and
 * return an empty failed result or null instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Common.AD;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace ActiveDirectory
{
	internal class ActiveDirectoryFunctions : AccountFunctionsBase
	{
		public ActiveDirectoryFunctions(ILog log) : base(log) { }

		#region Private Constants

		private const string ContextProviderNameImpl = "WinNT://";
		private const string GroupClassName = "group";
		private const string UserClassName = "user";
		private const string AddPropertyMethodName = "Add";
		private const string MembersPropertyName = "members";
		private const string IsMemberPropertyName = "isMember";

		#endregion
		#region Implementation of IAccountFunctions

		public IdentitySearchResult GetGroupMembers(string groupName, UserCredentials? credentials = null)
		{
			try
			{
				// ToArray runs the lazy iterator inside the try, so errors raised during
				// enumeration are caught here and the group entry is disposed before the result is
				// returned.
				var list = GetGroupMembersRaw(groupName, credentials).ToArray();
				return new IdentitySearchResult(list, true, true);
			}
			catch (Exception ex)
			{
				Log.Error("Failed to get the members of the `" + groupName + "` group.", ex);
				return new IdentitySearchResult(Array.Empty<ISecurityIdentity>(), false, false);
			}
		}

		/// <summary>
		/// The group entry stays open until enumeration finishes or is abandoned, while each member
		/// entry is disposed once Parse has read it.
		/// </summary>
		private IEnumerable<ISecurityIdentity> GetGroupMembersRaw(string groupName, UserCredentials? credentials)
		{
			using (var group = GetGroup(groupName, credentials))
			{
				foreach (var memberDirectoryEntry in GetGroupMemberEntries(group))
				{
					using (memberDirectoryEntry)
						yield return memberDirectoryEntry.Parse(Log);
				}
			}
		}

		private IEnumerable<DirectoryEntry> GetGroupMemberEntries(DirectoryEntry group)
		{
			Log.Debug($"Searching for users of `{group.Path}` group.");

			// If the "members" call returns something that is not IEnumerable, the cast gives null
			// and the loop yields nothing.
			var members = group.Invoke(MembersPropertyName) as IEnumerable;
			foreach (var member in members?.Cast<object>() ?? Enumerable.Empty<object>())
				yield return new DirectoryEntry(member);
		}

		private DirectoryEntry GetGroup(string groupName, UserCredentials? credentials)
		{
			// The root entry is disposed after Find, but the returned group entry belongs to the
			// caller, who must dispose it.
			var root = GetDirectoryEntry(null, credentials);
			using (root)
				return root.Children.Find(groupName, GroupClassName);
		}

		public ISecurityIdentity? FindIdentity(string name, UserCredentials? credentials)
		{
			Log.Debug($"{GetType()}.{nameof(FindIdentity)}({name}, credentials: {credentials})");

			// The domain part picks which root is bound, and the user part is searched under it.
			Identity.ParseIdentityName(name, out var userName, out var domain);
			try
			{
				using (var domainEntry = GetDirectoryEntry(domain, credentials))
					return FindIdentity(userName, domainEntry);
			}
			catch (Exception ex)
			{
				Log.Error("Failed to find a user with name `" + userName + "`.", ex);
				return null;
			}
		}

		public void AddUserToGroup(string userName, string domain, string groupName)
		{
			Log.Trace("ActiveDirectoryFunctions.AddUserToGroup");

			// Passing default credentials makes GetDirectoryEntry bind without an explicit
			// identity. Because the group is fetched before the try, a failed Find leaves nothing
			// to dispose.
			var group = GetGroup(groupName, default);
			try
			{
				var userPath = GetUserPath(userName, domain, default);
				// Returning early for an existing member means Add is only invoked for users who
				// are not yet in the group.
				if (IsGroupMemberPrivate(group, userPath))
					return;

				group.Invoke(AddPropertyMethodName, userPath + ",user");
				group.CommitChanges();
			}
			finally
			{
				group.Dispose();
			}
		}
		#endregion
		#region Private Directory Helpers

		private DirectoryEntry GetDirectoryEntry(string? domain, UserCredentials? credentials)
		{
			GC.Collect();
			var providerPath = GetDomainContextProviderPath(domain);
			// An identity and password are passed only when Str.E(credentials?.UserName) is false.
			// Otherwise the entry binds with the current security context.
			if (!Str.E(credentials?.UserName))
				return new DirectoryEntry(providerPath, credentials?.Identity, credentials?.Password);
			return new DirectoryEntry(providerPath);
		}

		private ISecurityIdentity FindIdentity(string name, DirectoryEntry domainEntry)
		{
			using (var entry = domainEntry.Children.Find(name, UserClassName))
			{
				var identity = entry.Parse(Log);
				LogUser(identity);
				return identity;
			}
		}

		private string GetDomainContextProviderPath(string? domain = "")
		{
			string fixedDomainName = GetFixedDomainName(domain);

			return ContextProviderNameImpl + fixedDomainName;
		}

		private static string GetFixedDomainName(string? domain)
		{
			return WinContext.IsContextLocal(domain) ? Environment.MachineName : domain;
		}
		#endregion
		#region Public Operations

		/// <summary>
		/// The group entry is looked up by item's name, and the path tested against it is built
		/// from group's name and domain.
		/// </summary>
		public bool IsGroupMember(ISecurityIdentity item, ISecurityIdentity group, UserCredentials? credentials)
		{
			Log.Trace($"{nameof(ActiveDirectoryFunctions)}.{nameof(IsGroupMember)}({item}, {@group}, {credentials})");

			using (var directory = GetDirectoryEntry(null, credentials))
			using (var groupItem = directory.Children.Find(item.Name, GroupClassName))
			{
				var userPath = GetUserPath(@group, credentials);
				return IsGroupMemberPrivate(groupItem, userPath);
			}
		}

		private string GetUserPath(ISecurityIdentity userIdentity, UserCredentials? credentials)
		{
			return GetUserPath(userIdentity.Name, userIdentity.Domain, credentials);
		}

		private string GetUserPath(string userName, string domain, UserCredentials? credentials)
		{
			try
			{
				return GetUserPathRaw(userName, domain, credentials);
			}
			catch (Exception ex)
			{
				Log.Error("User " + domain + "\\" + userName + " could not be found.", ex);
				return GetUserMachinePath(userName, domain);
			}
		}

		private string GetUserMachinePath(string userName, string domain)
		{
			return GetDomainContextProviderPath(domain) + '/' + userName;
		}

		private string GetUserPathRaw(string userName, string domain, UserCredentials? credentials)
		{
			using (var directoryEntry = GetDirectoryEntry(domain, credentials))
			using (var user = directoryEntry.Children.Find(userName, UserClassName))
				return user.Path;
		}

		private bool IsGroupMemberPrivate(DirectoryEntry group, string userPath)
		{
			Log.Trace("ActiveDirectoryFunctions.IsGroupMemberPrivate(" + group.Path + ", " + userPath + ")");
			// "isMember" returns an object, and a null result counts as not a member.
			var members = group.Invoke(IsMemberPropertyName, userPath);
			return members != null && (bool)members;
		}
		#endregion
	}
}
