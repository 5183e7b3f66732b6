/*
 * Immutable holder for two user-management switches, autologin permission and data fetching, both
 * set once in the constructor.
 */
namespace NormeRex.Security.Data.Interfaces
{
    public class UserManagementSettings
    {
        private readonly bool _isAutologinAllowed;
        private readonly bool _fetchData;

        public UserManagementSettings(bool isAutologinAllowed, bool fetchData)
        {
            _isAutologinAllowed = isAutologinAllowed;
            _fetchData = fetchData;
        }

        public bool IsAutologinAllowed => _isAutologinAllowed;

        public bool FetchData => _fetchData;

        public override string ToString()
        {
            // With both flags false this gives "IsAutologinAllowed: False;FetchData: False", with
            // no space after the semicolon.
            return $"{nameof(IsAutologinAllowed)}: {IsAutologinAllowed};" +
                   $"{nameof(FetchData)}: {FetchData}";
        }
    }
}
