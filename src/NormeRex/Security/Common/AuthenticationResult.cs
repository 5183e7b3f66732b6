/*
 * Carries the outcome of an authentication attempt: the credentials involved, whether it
 * succeeded, an error message, and whether the user may try again. The private constructor is
 * reached only through three factories, so each outcome fixes a valid mix of flags.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common
{
    public class AuthenticationResult
    {
        #region Fields/Ctor

        private AuthenticationResult(UserCredentials? credentials, bool issuccess, string errorMessage, bool canRetry)
        {
            Credentials = credentials;
            IsSuccess = issuccess;
            ErrorMessage = errorMessage;
            CanRetry = canRetry;
        }

        #endregion

        #region Public Properties

        public UserCredentials? Credentials { get; }

        public bool IsSuccess { get; }

        public string ErrorMessage { get; }

        public bool CanRetry { get; }

        #endregion

        /// <summary>
        /// Success always has a null error message and CanRetry set to false.
        /// </summary>
        public static AuthenticationResult Success(UserCredentials? credentials)
        {
            return new AuthenticationResult(credentials, true, null, false);
        }

        /// <summary>
        /// Marks a failure the user can fix by entering new input, so CanRetry is true.
        /// </summary>
        public static AuthenticationResult InputInvalid(UserCredentials? credentials, string errorMessage)
        {
            return new AuthenticationResult(credentials, false, errorMessage, true);
        }

        /// <summary>
        /// Marks a failure that retrying cannot solve, so CanRetry is false.
        /// </summary>
        public static AuthenticationResult StateInvalid(UserCredentials? credentials, string errorMessage)
        {
            return new AuthenticationResult(credentials, false, errorMessage, false);
        }

        public override string ToString()
        {
            return IsSuccess ? "Success" : $"Failure: {ErrorMessage}";
        }
    }
}
