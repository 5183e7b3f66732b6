using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// This delegate is supposed to authenticate user.
    /// </summary>
    public delegate AuthenticationResult AuthenticationValidator(UserCredentials? credentials);
}
