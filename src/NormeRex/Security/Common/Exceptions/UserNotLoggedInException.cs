/*
 * Exception with a fixed message saying the user was not logged in.
 */
using System;

namespace NormeRex.Security.Common.Exceptions
{
    public class UserNotLoggedInException : Exception
    {
        public UserNotLoggedInException():base("User was not logged in.")
        {}
    }
}
