using System;
using System.Linq;

using ActiveDirectory;

using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common.AD
{
    /// <summary>
    /// Операции с учётными записями Windows.
    /// </summary>
    public class WindowsAccounts : IWindowsAccounts
    {
        /// <summary>
        /// Создаёт объект операций с учётными записями.
        /// </summary>
        /// <param name="winUsers">Способ получения данных об учётных записях.</param>
        /// <param name="log">Средство ведения журнала.</param>
        public WindowsAccounts(IWinUsers winUsers, ILog log)
        {
            // A null winUsers is rejected here. Log is not checked in this constructor; a null log
            // instead fails inside the helper constructors, which reject it.
            if (winUsers == null)
                throw new ArgumentNullException(nameof(winUsers));

            WinUsers = winUsers;
            Log = log;

            UP = new ActiveDirectoryAccountFunctions(log);
            GP = new LocalGroupFunctions(log);

            AD = new ActiveDirectoryFunctions(log);
        }

        private ActiveDirectoryAccountFunctions UP { get; }
        private LocalGroupFunctions GP { get; }
        private ActiveDirectoryFunctions AD { get; }

        private IWinUsers WinUsers { get; }
        private ILog Log { get; }

        /// <summary>
        /// Получает текущего пользователя.
        /// </summary>
        /// <returns>Идентификатор безопасности.</returns>
        public ISecurityIdentity GetCurrentUser()
        {
            // Builds the domain\name form of the process account's name, which is the format that
            // FindIdentity expects.
            string winUserIdentityName =
                Identity.GetIdentityName(
                    Environment.UserName,
                    Environment.UserDomainName);

            ISecurityIdentity user =
                FindIdentity(winUserIdentityName, null);

            // An empty or missing Id is treated the same as not finding the account. Callers
            // therefore never receive an identity for the current user that has no SID.
            if (Str.E(user?.Id))
                throw new InvalidOperationException(
                    "Failed to access the current Windows account properties.");

            return user;
        }

        /// <summary>
        /// Ищет существующую учётную запись.
        /// </summary>
        /// <param name="identityName">В формате domain\name.</param>
        /// <param name="credentials">
        /// Данные для аутентификации в справочнике.
        /// </param>
        /// <returns>
        /// Идентификатор учётной записи либо null, если запись не найдена.
        /// </returns>
        public ISecurityIdentity FindIdentity(
            string identityName,
            UserCredentials? credentials = null)
        {
            // Tries four lookups in order and returns the first non-null result: the directory
            // user by identity name, then by SAM account name, then the directory search, and last
            // a lookup by SID. The later, broader lookups run only when the earlier ones return
            // null.
            return UP.FindUserIdentity(identityName, credentials)
                ?? UP.FindBySamAccountName(identityName, credentials)
                ?? AD.FindIdentity(identityName, credentials)
                ?? FindBySid(identityName);
        }

        /// <summary>
        /// Ищет существующую учётную запись по её идентификатору безопасности.
        /// </summary>
        /// <param name="userId">Идентификатор искомого пользователя.</param>
        /// <param name="domainName">Имя искомого домена.</param>
        /// <param name="credentials">
        /// Данные для аутентификации в справочнике.
        /// </param>
        /// <returns>
        /// Идентификатор учётной записи либо null, если запись не найдена.
        /// </returns>
        public ISecurityIdentity FindIdentityById(
            string userId,
            string domainName,
            UserCredentials? credentials = null)
        {
            ISecurityIdentity result =
                UP.FindBySid(userId, domainName, credentials);

            // If the named domain does not find the SID, the search is retried with a null domain.
            // This retry happens only when the domain is not local. When the domain is local, the
            // first search was already the local one, so repeating it would add nothing.
            if (result == null && !WinContext.IsContextLocal(domainName))
                return UP.FindBySid(userId, null, credentials);

            return result;
        }

        /// <summary>
        /// This is the last fallback for FindIdentity. It resolves the name to a SID and then maps
        /// the SID back to a name. The account's name and domain are therefore taken from the SID
        /// lookup, not from the text the caller passed in.
        /// </summary>
        private ISecurityIdentity FindBySid(string identityName)
        {
            // An empty name, or a name with no SID, returns null and does not throw. FindIdentity
            // then passes that null on as "not found".
            if (Str.E(identityName))
                return null;

            string sid = WinUsers.GetUserSid(identityName);
            if (Str.E(sid))
                return null;

            Identity.ParseIdentityName(
                WinUsers.GetUserIdentityNameBySid(sid), out string name, out string domain);

            return UserProperties.Limited(sid, name, domain);
        }
        /// <summary>
        /// Получает пользователей, состоящих в локальной группе Windows.
        /// </summary>
        /// <param name="groupName">Имя группы.</param>
        /// <param name="credentials">
        /// Данные для подключения к локальному компьютеру.
        /// </param>
        /// <returns>
        /// Идентификаторы состоящих в группе пользователей.
        /// </returns>
        public IdentitySearchResult GetUsersOfLocalGroup(
            string groupName, UserCredentials? credentials = null)
        {
            Log.Trace(
                "WindowsAccounts.GetUsersOfLocalGroup("
                    + groupName + ", "
                    + (credentials == null ? null : credentials.Value.Identity)
                    + ")");


            // With credentials, the members are read from the local group. Without credentials,
            // the group is looked up through AD.
            return credentials != null
                ? GP.GetUsersOfLocalGroup(groupName, credentials)
                : AD.GetGroupMembers(groupName, null);
        }

        /// <summary>
        /// Проверяет данные аутентификации пользователя в Active Directory.
        /// </summary>
        /// <param name="credentials">Данные для проверки.</param>
        public bool ValidateCredentials(UserCredentials credentials)
        {
            return UP.ValidateCredentials(credentials);
        }

        /// <summary>
        /// Проверяет доступность домена.
        /// </summary>
        /// <returns>
        /// True, если домен доступен.
        /// </returns>
        public bool IsDomainAccessible(string domainName)
        {
            return UP.IsDomainRecognized(domainName);
        }

        /// <summary>
        /// Создаёт локального пользователя с заданными параметрами либо
        /// возвращает существующего.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="password">Пароль.</param>
        /// <param name="description">Описание.</param>
        /// <returns>Созданный либо найденный пользователь.</returns>
        public ISecurityIdentity GetOrCreateLocalUser(string name, string password,
            string description)
        {
            return UP.GetOrCreateLocalUser(name, password, description);
        }

        /// <summary>
        /// Создаёт локальную группу-псевдоним либо возвращает существующую.
        /// </summary>
        /// <param name="groupName">Имя группы.</param>
        /// <returns>Созданная или найденная группа.</returns>
        public ISecurityIdentity GetOrCreateLocalGroup(string groupName)
        {
            Log.Trace(
                "GetOrCreateLocalGroup(" + groupName
                + ")");


            return GP.GetOrCreateGroup(groupName);
        }

        /// <summary>
        /// Получает учётную запись локальной группы "Администраторы".
        /// </summary>
        public ISecurityIdentity GetAdminsGroupIdentity()
        {
            return GP.GetAdministratorsGroup();
        }

        /// <summary>
        /// Получает учётную запись локальной группы "Пользователи".
        /// </summary>
        public ISecurityIdentity GetUsersGroupIdentity()
        {
            return GP.GetUsersGroup();
        }
        /// <summary>
        /// Добавляет пользователя в локальную группу Windows.
        /// </summary>
        /// <param name="identity">Искомый пользователь.</param>
        /// <param name="groupName">Имя группы.</param>
        public void AddUserToGroup(ISecurityIdentity identity, string groupName)
        {
            Log.Trace(
                $"{nameof(WindowsAccounts)}.{nameof(AddUserToGroup)}"
                + $"({identity}, {groupName})");


            // The call is logged before this check, so ignored calls that pass a null or empty
            // argument still show up in the trace.
            if (identity == null || Str.E(groupName))
                return;

            AD.AddUserToGroup(identity.Name, identity.Domain, groupName);
        }

        /// <summary>
        /// Добавляет пользователя в локальную группу Windows.
        /// </summary>
        /// <param name="identityName">Имя искомого пользователя.</param>
        /// <param name="groupName">Имя группы.</param>
        public void AddUserToGroup(string identityName, string groupName)
        {
            Log.Trace(
                "WindowsAccounts.AddUserToGroup("
                + $"{identityName}, {groupName})");


            // Empty arguments are silently ignored. Otherwise the domain\name text is split into
            // its parts before they are passed to AD.
            if (Str.E(identityName) || Str.E(groupName))
                return;

            Identity.ParseIdentityName(
                identityName, out string userName, out string domainName);

            AD.AddUserToGroup(userName, domainName, groupName);
        }
        /// <summary>
        /// Проверяет, состоит ли пользователь в группе.
        /// </summary>
        /// <param name="group">Искомая группа пользователей.</param>
        /// <param name="user">Пользователь — возможный член группы.</param>
        /// <param name="credentials">
        /// Данные для подключения к локальному компьютеру.
        /// </param>
        /// <returns>
        /// True, если указанная группа содержит данного пользователя.
        /// </returns>
        public bool GroupContains(ISecurityIdentity group, ISecurityIdentity user,
            UserCredentials? credentials = null)
        {
            // A null group or a null user counts as "not a member"; no exception is thrown.
            if (group == null || user == null)
                return false;

            // Without credentials, a direct membership check is tried first. If it fails, the
            // check falls back to listing the local group's members and comparing each one by
            // UserComparer. With credentials, only the AD membership check is used.
            if (credentials == null)
                return GP.GroupContains(group.Name, user, credentials)
                    || GP.GetUsersOfLocalGroup(group.Name, null).Any(
                        (u) => UserComparer.IsSameUser(u, user));

            return AD.IsGroupMember(group, user, credentials);
        }
    }
}
