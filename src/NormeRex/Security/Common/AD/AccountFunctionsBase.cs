using System;
using System.DirectoryServices.AccountManagement;

using ActiveDirectory;

using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common.AD
{
    /// <summary>
    /// Базовый класс для классов работы с аккаунтами Windows.
    /// </summary>
    public abstract class AccountFunctionsBase
    {
        /// <summary>
        /// Создаёт объект.
        /// </summary>
        protected AccountFunctionsBase(ILog log)
        {
            if (log == null)
                throw new ArgumentNullException(nameof(log));

            Log = log;
        }

        /// <summary>
        /// Средство ведения журнала.
        /// </summary>
        protected ILog Log { get; }

        /// <summary>
        /// Отображает свойства конечного принципала в журнале.
        /// </summary>
        protected void LogUser(ISecurityIdentity identity)
        {
            // A null identity writes nothing to the log.
            if (identity == null)
                return;

            Log.Debug($"Found a Windows account with properties:"
                + $"\r\nName: {identity.Name}"
                + $"\r\nSID: {identity.Id}"
                + $"\r\nDomain: {identity.Domain}"
                + $"\r\nFull Name: {identity.DisplayName}"
                + $"\r\nIs Disabled: {identity.IsDisabled}");
        }
        /// <summary>
        /// Создаёт контекст доступа к локальному каталогу пользователей.
        /// </summary>
        /// <param name="credentials">Данные для доступа к каталогу.</param>
        /// <returns>Контекст доступа.</returns>
        protected PrincipalContext CreateLocalContext(UserCredentials? credentials = null)
        {
            return CreateContext(null, credentials);
        }
        /// <summary>
        /// Создаёт контекст доступа к доступному каталогу пользователей.
        /// </summary>
        /// <param name="domainName">Имя домена.</param>
        /// <param name="credentials">Данные для доступа к каталогу.</param>
        /// <returns>Контекст доступа.</returns>
        protected PrincipalContext CreateContext(
            string domainName,
            UserCredentials? credentials)
        {
            // A full garbage collection runs before every context is created. This applies to each
            // lookup and adds a cost on every call.
            GC.Collect();

            // A local (or empty) domain name selects the machine store. Any other name is used as
            // the domain controller server for a domain context.
            ContextType context = WinContext.IsContextLocal(domainName)
                ? ContextType.Machine
                : ContextType.Domain;

            string server = context == ContextType.Domain ? domainName : null;

            // A null credentials value passes null as both the user name and the password. The
            // context then connects as the current process account.
            return new PrincipalContext(
                context, server, null,
                credentials?.Identity, credentials?.Password);
        }
        /// <summary>
        /// Обертывает принципипала в интерфейс идентификатора безопасности.
        /// Отображает данные в журнале.
        /// </summary>
        /// <param name="principal">Принципал.</param>
        /// <returns>Обертка или null, если принципал пуст.</returns>
        protected ISecurityIdentity WrapPrincipal(Principal principal)
        {
            // A null principal is logged and returned as null. Callers use that null to mean "not
            // found", so the ?? chains in WindowsAccounts move on to their next lookup.
            if (principal == null)
            {
                Log.Debug($"The principal was not found.");
                return null;
            }

            PrincipalIdentity identity = new PrincipalIdentity(principal);

            LogUser(identity);

            return identity;
        }
    }
}
