/*
 * Carries the identifier and release date of a newer release found in the release log to the
 * handlers of the update notification.
 */
using System;
using System.Security.Cryptography;

namespace NormeRex.Common.Desktop.RCL
{
    public class NewerVersionFoundEventArgs : EventArgs
    {
        private string _id;
        private DateTime _releaseDate;

        /// <summary>
        /// Both values go through private setters, so they are fixed once the arguments are built.
        /// </summary>
        public NewerVersionFoundEventArgs(string id,DateTime releaseDate)
        {
            Id = id;
            ReleaseDate = releaseDate;
        }

        public string Id
        {
            get { return _id; }
           private set { _id = value; }
        }

        public DateTime ReleaseDate
        {
            get { return _releaseDate; }
            private set { _releaseDate = value; }
        }
    }
}
