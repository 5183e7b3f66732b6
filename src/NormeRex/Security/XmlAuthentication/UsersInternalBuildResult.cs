using NormeRex.Security.Data.Models;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Holds the users array and flags describing whether the property retrieval was complete for all users and whether the request succeeded.
    /// </summary>
    public class UsersInternalBuildResult
    {
        /// <summary>
        /// Wraps per-user results with two separate flags: a successful request can still be
        /// incomplete when some users returned only limited details.
        /// </summary>
        public UsersInternalBuildResult( UserBuildResult[] users, bool isComplete, bool isSuccess )
        {
            // The array is kept by reference, so later changes to the caller's array show through
            // Users.
            this.Users = users;
            IsComplete = isComplete;
            IsSuccess = isSuccess;
        }

        /// <summary>
        /// True when details of all users have been retrieved, otherwise false.
        /// </summary>
        public bool IsComplete { get; }

        /// <summary>
        /// True when the request was successful, otherwise false.
        /// </summary>
        public bool IsSuccess { get;  }

        /// <summary>
        /// The resultant array of user objects.
        /// </summary>
        public UserBuildResult[] Users { get; }
    }
}
