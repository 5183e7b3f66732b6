using System.Threading.Tasks;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// This delegate is supposed to return task retrieving authenication result.
    /// </summary>
    public delegate Task<AuthenticationResult> CredentialsProvider(AuthenticationValidator validator);
}
