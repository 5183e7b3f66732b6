using System;

namespace WindowsGroupAuthenticationLibrary
{
    /// <summary>
    /// Represents the logged in user
    /// </summary>
    public class LoggedInUserDetails
    {
        /// <summary>
        /// Null until UserName is assigned.
        /// </summary>
        private string _username;
        /// <summary>
        /// Stays DateTime.MinValue until set, and Kind is kept as given, so local and UTC times may
        /// mix.
        /// </summary>
        private DateTime _loginTime;

        /// <summary>
        /// User name
        /// </summary>
        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }

        /// <summary>
        /// Login Time
        /// </summary>
        public DateTime LogInTime
        {
            get { return _loginTime; }
            set { _loginTime = value; }
        }
    }
}
