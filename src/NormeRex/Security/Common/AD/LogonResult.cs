/*
 * Immutable outcome of a logon attempt with three states made by the factories. Success means
 * valid credentials with no change needed, PasswordExpired means valid credentials that must be
 * changed, and Error means invalid credentials with a message.
 */
namespace NormeRex.Security.Common.AD
{
    public class LogonResult
    {
        private readonly bool areCredentialsValid;
        private readonly bool isPasswordChangeRequired;
        private readonly string errorMessage;

        private LogonResult(bool areCredentialsValid, bool isPasswordChangeRequired, string errorMessage)
        {
            this.areCredentialsValid = areCredentialsValid;
            this.isPasswordChangeRequired = isPasswordChangeRequired;
            this.errorMessage = errorMessage;
        }

        #region PROPERTIES

        public bool AreCredentialsValid { get { return areCredentialsValid; } }
        public bool IsPasswordChangeRequired { get { return isPasswordChangeRequired; } }
        public string ErrorMessage { get { return errorMessage; } }

        #endregion

        #region FACTORY METHODS

        /// <summary>
        /// Each factory property returns a fresh instance and Equals is not overridden, so a
        /// reference comparison with LogonResult.Success never matches another result.
        /// </summary>
        public static LogonResult Success { get { return new LogonResult(true, false, null); } }
        public static LogonResult PasswordExpired { get { return new LogonResult(true, true, null); } }

        public static LogonResult Error(string errorMessage) { return new LogonResult(false, false, errorMessage); }

        #endregion

        public override string ToString()
        {
            // An Error result formats as its message, which is null when Error was given null.
            if (!AreCredentialsValid && !IsPasswordChangeRequired) return ErrorMessage;
            else if (!AreCredentialsValid) return "Password Expired";
            else return "Success";
        }
    }
}
