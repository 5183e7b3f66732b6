/*
 * Fixed user name and user id strings for the autologin account, kept as compile-time constants.
 */
namespace NormeRex.Security.Data.Helpers
{
    public static class SecurityConstants
    {
        public const string AutologinUserName = "MAD Autologin";

        public const string AutologinUserId = "fa364d55-a888-47b2-a75b-35f77576ab6d";
    }
}
