/*
 * Describes how the authentication dialog is set up, through two factories: a fresh login with no
 * identity, or resuming a locked session for a known identity under a fixed title. All values are
 * fixed once the object is built.
 */
namespace NormeRex.Security.Common
{
    public class AuthenticationDialogConfig
    {
        #region Fields/Ctor

        private AuthenticationDialogConfig(string identity, string defaultDomain, string message, string title)
        {
            Identity = identity;
            DefaultDomain = defaultDomain;
            Message = message;
            Title = title;
        }

        /// <summary>
        /// Identity is always null here, and the default domain argument defaults to ".".
        /// </summary>
        public static AuthenticationDialogConfig Login(string defaultDomain = ".", string message = null, string title = null)
        {
            return new AuthenticationDialogConfig(null, defaultDomain, message, title);
        }

        /// <summary>
        /// The title is always "Session locked", and callers cannot change it.
        /// </summary>
        public static AuthenticationDialogConfig Resume(string identity, string defaultDomain, string message = null)
        {
            return new AuthenticationDialogConfig(identity, defaultDomain, message, "Session locked");
        }

        #endregion

        #region Public Properties

        public string Identity { get; }
        public string DefaultDomain { get; }
        public string Message { get; }
        public string Title { get; }

        #endregion

        /// <summary>
        /// Joins identity and domain with a semicolon; for a Login config the identity part is
        /// empty, giving ";.".
        /// </summary>
        public override string ToString()
        {
            return $"{Identity};{DefaultDomain}";
        }
    }
}
