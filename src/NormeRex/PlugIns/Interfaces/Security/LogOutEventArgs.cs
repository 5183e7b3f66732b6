/*
 * Event data for a logout, carrying the user object and whether the session timed out or the user
 * logged out.
 */
using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
    public class LogOutEventArgs : EventArgs
    {
        private object _user;
        private LogOutType _type;

        public LogOutEventArgs(object user, LogOutType type)
        {
            User = user;
            Type = type;
        }

        public object User
        {
            get { return _user; }
            // User can only be set through the constructor, while Type below stays publicly
            // settable after construction.
            private set { _user = value; }
        }

        public LogOutType Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }

    public enum LogOutType
    {
        TimeOut,
        UserLogOut
    }
}
