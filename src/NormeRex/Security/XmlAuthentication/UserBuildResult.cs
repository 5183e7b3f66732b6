using NormeRex.Security.Data.Models;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Result of building or refreshing one user, with flags telling whether the user object was
    /// modified and whether only partial details were obtained.
    /// </summary>
    public class UserBuildResult
    {
        public UserBuildResult( UsersUser user, bool isChanged, bool isLimited )
        {
            // Values are stored as given; the user is not checked for null.
            User = user;
            IsChanged = isChanged;
            IsLimited = isLimited;
        }

        /// <summary>
        /// The constructed user object
        /// </summary>
        public UsersUser User { get; }

        /// <summary>
        /// True if the properties of the user object have been updated as a result of the call.
        /// </summary>
        public bool IsChanged { get; }

        /// <summary>
        /// Indicates whether user definition was constructed obtaining limited details due to limited privileges
        /// </summary>
        public bool IsLimited { get; }
    }
}
