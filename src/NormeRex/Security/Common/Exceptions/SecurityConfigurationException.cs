/*
 * Exception that carries optional fix advice alongside its message. The advice is stored at
 * construction, exposed read-only through FixAdvice, and stays null when not given. Both factories
 * fill MessagePattern, one with "corrupted" and one with "not found", and both attach
 * UsersConfigFix. Only the corrupted case wraps an inner exception.
 */
using System;

namespace NormeRex.Security.Common.Exceptions
{
    public class SecurityConfigurationException : Exception
    {
        public const string UsersConfigFix = "Please click Back and clear Use existing security data check box.";
        public const string MessagePattern =
            "Enhanced Security can't be configured with existing security data because the data file is {0}.";

        private readonly string fixAdvice;

        public SecurityConfigurationException(string message,
            Exception innerException,
            string fixInformation = null) : base(message, innerException)
        {
            fixAdvice = fixInformation;
        }

        public string FixAdvice => fixAdvice;

        public static SecurityConfigurationException UsersConfigIsCorrupted(Exception innerException)
        {
            return new SecurityConfigurationException(string.Format(MessagePattern, "corrupted"), innerException, UsersConfigFix);
        }

        public static SecurityConfigurationException UsersConfigIsNotFound()
        {
            return new SecurityConfigurationException(string.Format(MessagePattern, "not found"), null, UsersConfigFix);
        }

    }
}
