/*
 * Immutable outcome of a password change: either success with no message or failure with an error
 * message.
 */
namespace NormeRex.Security.Common.AD
{
    public class ChangePasswordResult
    {
        private readonly bool success;
        private readonly string errorMessage;

        private ChangePasswordResult(bool success, string errorMessage)
        {
            this.success = success;
            this.errorMessage = errorMessage;
        }

        #region PROPERTIES

        /// <summary>
        /// Each access builds a new instance, and ErrorMessage is null on success.
        /// </summary>
        public static ChangePasswordResult Success { get { return new ChangePasswordResult(true, null); } }
        public static ChangePasswordResult Error(string errorMessage) { return new ChangePasswordResult(false, errorMessage); }

        public bool IsSuccess { get { return success; } }
        public string ErrorMessage { get { return errorMessage; } }

        #endregion
    }
}
