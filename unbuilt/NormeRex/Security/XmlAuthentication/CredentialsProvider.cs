/*
 * Declares a delegate that takes an authentication validator and returns an authentication result.
 */
using NormeRex.Security.Common;

namespace NormeRex.Security.XmlAuthentication
{
    public delegate AuthenticationResult CredentialsProvider(AuthenticationValidator validator);
}
