using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Represents users configuration and user management
    /// </summary>
    public abstract class UserConfigurationBase
    {
        private readonly ILog log;

        /// <summary>
        /// Initializes class instance
        /// </summary>
        /// <param name="log">Logger</param>
        protected UserConfigurationBase( ILog log )
        {
            this.log = log ?? throw new ArgumentNullException( nameof( log ) );
        }

        /// <summary>
        /// Logger
        /// </summary>
        protected ILog Log => log;

        /// <summary>
        /// Underlying users configuration object
        /// </summary>
        public Users Config { get; private set; }

        /// <summary>
        /// Direct access to a collection of user configuration objects
        /// </summary>
        /// <remarks>
        ///  Prefer to use <see cref="Collection"/> property unless it is needed to enumerate all configured users
        /// </remarks>
        protected ICollection<UsersUser> RawCollection => Config.User ?? Array.Empty<UsersUser>();

        /// <summary>
        /// The users collection used to look up users
        /// </summary>
        protected virtual ICollection<UsersUser> Collection => RawCollection;

        /// <summary>
        /// True when user management is performed by local server
        /// </summary>
        public bool IsLocalUserManagement => Config.UserManagementLocalSpecified
            ? (Config.UserManagementLocal || !IsDomainUserManagement)
            : true;

        /// <summary>
        /// True when user management is performed by network domain controller
        /// </summary>
        public bool IsDomainUserManagement => Config.UserManagementDomainSpecified
            && Config.UserManagementDomain
            && !WinContext.IsContextLocal( Config.UserDomain );

        /// <summary>
        /// The user identity domain name i.e. local computer, or network domain name
        /// </summary>
        public string UserDomainName => IsDomainUserManagement
            ? Config.UserDomain
            : ".";

        /// <summary>
        /// A set of users to be added first as administrators
        /// </summary>
        protected IEnumerable<string> Administrators => CsvFormatter.ReadCsvToStrings( Config?.LocalSysAdmin );

        /// <summary>
        /// Validates and configures users
        /// </summary>
        /// <param name="config">Raw user configuration</param>
        public virtual void Init( Users config )
        {
            Config = config;
            // Config.User may be null in the loaded configuration, so the count falls back to zero
            // rather than throwing.
            Log.Debug( $"{nameof( UserConfigurationBase )}.{nameof( Init )} - {Config.User?.Length ?? 0} users loaded." );
        }

        /// <summary>
        /// Builds settings for a directory identity, naming it against the current user domain so
        /// administrator matching and lookups use the same form of name.
        /// </summary>
        protected UserSettings CreateUserSettings( ISecurityIdentity identity )
        {
            var identityName = Identity.GetIdentityName( identity, UserDomainName );
            var settings = CreateUserSettings( identityName, identity.Id );

            // Display name and enabled state are copied only when the identity carries extended
            // properties; otherwise the defaults from the name-based overload stay.
            if( identity.HasExtendedProps )
            {
                settings.FullName = identity.DisplayName;
                settings.IsEnabled = !identity.IsDisabled;
            }

            return settings;
        }

        /// <summary>
        /// Creates user settings optimised for a given user identity name
        /// </summary>
        /// <param name="identityName">The user identity name</param>
        /// <param name="userId">The user ID</param>
        /// <returns>New <see cref="UserSettings"/> object</returns>
        protected UserSettings CreateUserSettings( string identityName, string userId )
        {
            // Administrator status is decided by name alone, so the default group and level both
            // follow from the same membership check.
            var isSysAdmin = IsSysAdmin( identityName );
            return UserBuilder.CreateSettings( identityName, userId, GetDefaultGroup( isSysAdmin ), GetDefaultLevel( isSysAdmin ) );
        }

        /// <summary>
        /// Appends a new user to the configuration, rejecting a clash on either ID or name before
        /// anything is changed.
        /// </summary>
        public UsersUser AddUser( IUserSettings settings )
        {
            if( settings is null )
                throw new ArgumentNullException( nameof( settings ) );

            // The ID check runs first, so a settings object clashing on both ID and name reports
            // the ID conflict.
            if( GetUserById( settings.UserId ) != null )
                throw new InvalidOperationException( $"User with the same ID '{settings.UserId}' is already in use." );

            // Names are compared with identity-name equality rather than plain text equality, so
            // two spellings of the same identity count as a duplicate.
            if( GetUserByName( settings.UserName ) != null )
                throw new InvalidOperationException( $"User with the same name {settings.UserName} is already in use." );

            var user = UserBuilder.ConvertToUser( settings );
            var users = new[] { user };
            // A fresh array replaces Config.User on each add; when no users were loaded yet, the
            // single-element array becomes the whole list.
            Config.User = Config.User?.Concat( users ).ToArray() ?? users;

            return user;
        }

        /// <summary>
        /// Finds user in configured users collection by user identity name
        /// </summary>
        /// <param name="userName">User identity name</param>
        /// <returns>User object or <see langword="null"/> if none matched</returns>
        public UsersUser GetUserByName( string userName )
        {
            Log.Trace( $"{GetType()}.{nameof( GetUserByName )}({userName})" );
            // Lookup goes through Collection, which derived classes may narrow, so a user present
            // only in RawCollection is not found here.
            var user = Collection.FirstOrDefault( each => UserComparer.AreIdentityNameEqual( userName, each.UserName ) );
            Log.Trace( $"<-{user}" );
            return user;
        }

        /// <summary>
        /// Finds user in configured users collection by user ID
        /// </summary>
        /// <param name="userId">User ID</param>
        /// <returns>User object or <see langword="null"/> if none matched</returns>
        public UsersUser GetUserById( string userId )
        {
            Log.Trace( $"{GetType()}.{nameof( GetUserById )}({userId})" );
            var user = FindUserBy( userId, each => each.UserId );
            Log.Trace( $"<-{user}" );
            return user;
        }

        /// <summary>
        /// Similar to <see cref="GetUserById(string)"/> but throws <see cref="InvalidOperationException"/> if no user found
        /// </summary>
        /// <param name="userId">User ID to look for</param>
        /// <returns>User object</returns>
        public UsersUser GetUserByIdOrThrow( string userId )
        {
            var user = GetUserById( userId );
            return user ?? throw new InvalidOperationException( $"User with a given ID {userId} does not exist." );
        }

        /// <summary>
        /// Finds user in configured users collection by a given property value, ignoring case
        /// </summary>
        /// <param name="value">Value of the matching property</param>
        /// <param name="propertySelector">Function mapping a given user object to the compared value</param>
        /// <returns>User object or <see langword="null"/> if none matched</returns>
        private UsersUser FindUserBy( string value, Func<UsersUser, string> propertySelector )
        {
            // Returns the first match only; if the collection holds duplicate values, later
            // entries are never returned.
            return Collection.FirstOrDefault( each => Str.Cmpi( propertySelector( each ), value ) );
        }

        /// <summary>
        /// Returns default user level
        /// </summary>
        protected virtual UserLevel GetDefaultLevel( bool isSysAdmin )
        {
            return ( isSysAdmin )
                ? UserLevel.SystemAdministrator
                : UserLevel.User;
        }

        /// <summary>
        /// Returns default authorisation profile
        /// </summary>
        protected string GetDefaultGroup( bool isSysAdmin )
        {
            // Administrators always get "Unrestricted"; other users get the configured default
            // group, or "None" when there is no configuration or no default is set.
            return ( isSysAdmin )
                ? "Unrestricted"
                : Config?.DefaultAuthorisationGroup ?? "None";
        }

        /// <summary>
        /// Indicates whether a given identity is one of the system administrators
        /// </summary>
        /// <param name="identityName">The identity name to test</param>
        public bool IsSysAdmin( string identityName )
        {
            // Administrators is re-read from the CSV setting on every call, so a change to
            // LocalSysAdmin takes effect without calling Init again.
            return Administrators.Any( each => UserComparer.AreIdentityNameEqual( each, identityName ) );
        }
    }
}
