/*
 * Holds a user's identity name, user id and an optional last-login summary. All three are fixed at
 * construction, and the summary is null when the constructor is called without it.
 */
namespace NormeRex.Security.SecurityManagement
{
    public class CurrentUser
    {
        readonly string name;
        readonly string id;
        readonly string loggedInLastSummary;

        public CurrentUser(string identityName, string userId, string loggedInLastSummary = null)
        {
            name = identityName;
            id = userId;
            this.loggedInLastSummary = loggedInLastSummary;
        }

        public string IdentityName { get { return name; } }
        public string UserId { get { return id; } }
        public string LoggedInLastSummary { get { return loggedInLastSummary; } }
    }
}
