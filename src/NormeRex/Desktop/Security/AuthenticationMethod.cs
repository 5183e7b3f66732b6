/*
 * The ways a user can be authenticated: Windows, MAD or delegated.
 */
namespace NormeRex.Desktop.Security
{
    public enum AuthenticationMethod
    {
        Windows,
        MAD,
        DelegatedAuthentication
    }
}
