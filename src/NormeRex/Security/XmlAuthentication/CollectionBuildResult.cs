using System.Collections.Generic;
using System.Linq;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Holds the immutable outcome of building a user collection: whether it succeeded, whether the
    /// set changed, whether it was limited, and a snapshot of the users. It can only be created
    /// through the Failure and Success factories, and Failure sets every flag to false.
    /// </summary>
    public class CollectionBuildResult
    {
        private readonly bool _isSuccess;
        private readonly bool _isChanged;
        private readonly bool _isLimited;
        private readonly IReadOnlyCollection<UsersUser> _users;

        private CollectionBuildResult(bool isSuccess, bool isChanged, bool isLimited, IEnumerable<UsersUser> users)
        {
            _isSuccess = isSuccess;
            _isChanged = isChanged;
            _isLimited = isLimited;
            // ToArray copies the sequence once, so later changes to the source are not seen, and
            // null becomes an empty array, so Users is never null.
            _users = users?.ToArray()
                     ?? System.Array.Empty<UsersUser>();
        }

        public bool IsSuccess { get => _isSuccess; }

        public bool IsChanged { get => _isChanged; }

        public bool IsLimited { get => _isLimited; }

        public IReadOnlyCollection<UsersUser> Users { get => _users; }

        public static CollectionBuildResult Failure() => new CollectionBuildResult(false, false, false, System.Array.Empty<UsersUser>());

        public static CollectionBuildResult Success(IEnumerable<UsersUser> users, bool isChanged, bool isLimited)
            => new CollectionBuildResult(true, isChanged, isLimited, users);
    }
}
