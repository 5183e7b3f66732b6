/*
 * Holds the launch options for the authentication controller. Parse builds an instance from
 * command-line arguments matched against fixed switches, ignoring case. Generate turns an instance
 * back into a single argument string. CanAutoLogIn decides whether Generate emits login switches
 * or returns null.
 */
using System;

namespace NormeRex.Security.Common
{
    public class AuthenticationControllerLaunchParams
    {
        private const string Anonym = @"/anonymous";

        private const string UserNameSwitch = @"/username:";
        private const string PasswordSwitch = @"/password:";
        private const string MessageSwitch = @"/msg:";

        private bool _anonymous;
        private string _autoLogInUserName;
        private string _autoLogInPassword;
        private string _message;

        #region Ctor

        public AuthenticationControllerLaunchParams()
        {
        }

        #endregion

        #region Public Properties

        public bool Anonymous
        {
            get { return _anonymous; }
            set { _anonymous = value; }
        }

        public string AutoLogInUserName
        {
            get { return _autoLogInUserName; }
            set { _autoLogInUserName = value; }
        }

        public string AutoLogInPassword
        {
            get { return _autoLogInPassword; }
            set { _autoLogInPassword = value; }
        }


        public bool CanAutoLogIn
        {
            // Because && binds tighter than ||, this is true when both a user name and a password
            // are non-empty, or when Anonymous is set, whatever the credentials are.
            get { return !string.IsNullOrEmpty(AutoLogInUserName) && !string.IsNullOrEmpty(AutoLogInPassword) || Anonymous; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        #endregion

        /// <summary>
        /// Reads the arguments in order and fills the matching properties; arguments that match no
        /// switch are ignored, and a null array throws on the Length check.
        /// </summary>
        public static AuthenticationControllerLaunchParams Parse(string[] args)
        {
            var launchParams = new AuthenticationControllerLaunchParams();

            // With no arguments every property keeps its default: Anonymous is false and the
            // strings are null.
            if (args.Length == 0)
                return launchParams;

            // Each argument is tested against every switch, and a repeated switch overwrites the
            // earlier value, so the last occurrence wins.
            foreach (var arg in args)
            {
                // Anonymous?
                if (string.Equals(arg, Anonym, StringComparison.OrdinalIgnoreCase))
                    launchParams.Anonymous = true;

                // UserName
                if (arg.StartsWith(UserNameSwitch, StringComparison.OrdinalIgnoreCase))
                {
                    // Trim removes quote characters at both ends only, so /USERNAME:"bob" yields
                    // bob.
                    launchParams.AutoLogInUserName = arg.Substring(UserNameSwitch.Length).Trim('\"');
                }

                // Password
                if (arg.StartsWith(PasswordSwitch, StringComparison.OrdinalIgnoreCase))
                {
                    launchParams.AutoLogInPassword = arg.Substring(PasswordSwitch.Length).Trim('\"');
                }

                // Message
                if (arg.StartsWith(MessageSwitch, StringComparison.OrdinalIgnoreCase))
                {
                    launchParams.Message = arg.Substring(MessageSwitch.Length).Trim('\"');
                }
            }

            return launchParams;
        }

        /// <summary>
        /// A non-empty message takes priority and is returned wrapped in quotes, and the login
        /// switches are then dropped; anonymous comes before the user name and password.
        /// </summary>
        public string Generate()
        {
            if (!string.IsNullOrEmpty(Message))
                return $"\"{MessageSwitch}{Message}\"";

            if (!CanAutoLogIn)
                return null;

            if (Anonymous)
                return Anonym;

            // With user name bob and password x this yields /username:bob /password:x, and Parse
            // reads these back as two separate arguments.
            return $"{UserNameSwitch}{AutoLogInUserName} {PasswordSwitch}{AutoLogInPassword}";
        }
    }
}
