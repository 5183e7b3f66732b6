/*
 * Exception with a fixed message asking the user to log out first.
 */
using System;

namespace NormeRex.Security.Common.Exceptions
{
    public class UserAlreadyLoggedInException : Exception
    {
        public UserAlreadyLoggedInException() : base("User is already logged in. Please log out first")
        {}
    }
}
