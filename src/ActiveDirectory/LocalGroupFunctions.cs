/*
 * Finds, creates and queries groups on the local machine through
 * System.DirectoryServices.AccountManagement and returns the principals it finds as wrapped
 * security identities. Each public method opens a local PrincipalContext, optionally with
 * credentials, and looks the group up by name with a retrying search. The context and the group
 * are disposed when the method returns. Members are read through GroupMemberReader and only user
 * principals are kept. Errors are logged and turned into an empty, unsuccessful result instead of
 * being thrown.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Common.AD;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace ActiveDirectory;

internal class LocalGroupFunctions : AccountFunctionsBase
{
    public LocalGroupFunctions(ILog log)
        : base(log)
    {
    }

    public IdentitySearchResult GetUsersOfLocalGroup(
      string name,
      UserCredentials? using_user = null)
    {
        Log.Debug("GroupPrincipalFunctions.GetUsersOfLocalGroup(" + name + ", " + using_user?.Identity + ")");
        using var principalContext = CreateLocalContext(using_user);
        using var groupPrincipal = FindLocalGroupWithoutLogging(principalContext, name);
        // A group that is not found gives the same empty, unsuccessful result as a failed read.
        if (groupPrincipal == null) return EmptyResult();
        return GetUsersOfLocalGroup(groupPrincipal);
    }

    private IdentitySearchResult GetUsersOfLocalGroup(GroupPrincipal gp)
    {
        try
        {
            var reader = new GroupMemberReader(gp, Log);
            // ToList runs the lazy member enumeration inside the try, so errors raised while
            // iterating are caught here. It also finishes the enumeration before reader.IsComplete
            // is read in the next line.
            var identities = GetUsersFromGroupMembers(reader).ToList();
            return new IdentitySearchResult(identities, reader.IsComplete, true);
        }
        catch (Exception ex)
        {
            Log.Error("GroupPrincipalFunctions.GetUsersOfLocalGroup failed.", ex);
            return EmptyResult();
        }
    }

    /// <summary>
    /// Both flags are false, so callers cannot tell an empty group from a failure by these flags
    /// alone.
    /// </summary>
    private static IdentitySearchResult EmptyResult() => new(
      Array.Empty<ISecurityIdentity>(),
      isComplete: false,
      isSuccess: false);

    private IEnumerable<ISecurityIdentity> GetUsersFromGroupMembers(
        GroupMemberReader reader)
    {
        foreach (Principal principal in reader.GetMembers())
        {
            // Members that are not users are skipped but still disposed.
            if (principal is UserPrincipal)
            {
                yield return WrapPrincipal(principal);
            }
            // For a user, this disposal runs only after the consumer asks for the next item.
            principal.Dispose();
        }
    }

    public ISecurityIdentity? GetOrCreateGroup(string name)
    {
        using var principalContext = CreateLocalContext();
        using var groupPrincipal = FindOrCreateLocalGroup(principalContext, name);
        return WrapPrincipal(groupPrincipal);
    }

    private GroupPrincipal FindOrCreateLocalGroup(PrincipalContext pc, string name)
    {
        var group = FindLocalGroupWithoutLogging(pc, name);
        if (group != null)
            return group;
        // This is reached when the lookup returns null. That happens when no group matches or when
        // all three search attempts threw.
        group = new GroupPrincipal(pc, name);
        group.Save();
        return group;
    }

    public bool GroupContains(
      string name,
      ISecurityIdentity identity,
      UserCredentials? using_user)
    {
        if (identity == null)
            throw new ArgumentNullException(nameof(identity));
        try
        {
            var ir = GetUsersOfLocalGroup(name, using_user);
            // Matches on Id using Str.Cmpi. A missing group or a failed member read yields an
            // empty result, which gives false here rather than an exception.
            return ir.Any(x => Str.Cmpi(x.Id, identity.Id));
        }
        catch (Exception ex)
        {
            Log.Error($"{GetType()}.GroupContains({name},{identity.Name}) failed.", ex);
            return false;
        }
    }

    public ISecurityIdentity? GetAdministratorsGroup() => GetKnownGroupIdentity(WellKnownSidType.BuiltinAdministratorsSid);

    public ISecurityIdentity? GetUsersGroup() => GetKnownGroupIdentity(WellKnownSidType.BuiltinUsersSid);

    private ISecurityIdentity? GetKnownGroupIdentity(WellKnownSidType well_known_sid_type)
    {
        Log.Trace($"GetKnownGroupIdentity({well_known_sid_type})");
        using var principalContext = CreateLocalContext();
        using var groupPrincipal = FindKnownGroupWithoutLogging(principalContext, well_known_sid_type);
        return WrapPrincipal(groupPrincipal);
    }

    private GroupPrincipal? FindKnownGroupWithoutLogging(
      PrincipalContext pc,
      WellKnownSidType well_known_sid_type,
      SecurityIdentifier? domain_security_identifier = null)
    {
        // The SID is turned into the account name Windows reports for it, so built-in groups are
        // found by their local name rather than a fixed English one.
        var localized_group_name = new SecurityIdentifier(well_known_sid_type, domain_security_identifier)
            .Translate(typeof(NTAccount)).Value;
        return FindLocalGroupWithoutLogging(pc, localized_group_name);
    }

    private GroupPrincipal? FindLocalGroupWithoutLogging(PrincipalContext pc, string name)
    {
        Log.Trace("GroupPrincipalFunctions.FindLocalGroupWithRetries(" + name + ")");
        const int max_retries = 3;
        // A search that finishes without a match still counts as success and returns null at once.
        // Only a search that throws leads to another attempt, with at most three attempts in
        // total.
        for (var retry_index = 0; retry_index < max_retries; retry_index++)
        {
            Log.Trace($"FindLocalGroupWithRetries: retry {retry_index + 1}");
            if (TryFindLocalGroup(pc, name, out var found_group))
            {
                return found_group;
            }
        }
        return null;
    }

    // it may retrieve some exception, so it uses out-parameter
    // and encapsulate exception
    private bool TryFindLocalGroup(PrincipalContext pc, string name, out GroupPrincipal? found_group)
    {
        Log.Trace("GroupPrincipalFunctions.TryFindLocalGroup(" + name + ")");
        try
        {
            // This unsaved group acts as a query-by-example template, and PrincipalSearcher looks
            // for a group whose name matches it.
            using var member_of_group_query = new GroupPrincipal(pc, name);
            using var ps = new PrincipalSearcher(member_of_group_query);
            found_group = ps.FindOne() as GroupPrincipal;
            var group_name = found_group == null
                ? null
                : found_group.Name;
            Log.Trace(group_name + "<-GroupPrincipalFunctions");
            return true;
        }
        catch (Exception ex)
        {
            Log.Error("Can not get group \"" + name + "\".", ex);
            found_group = null;
            return false;
        }
    }
}
