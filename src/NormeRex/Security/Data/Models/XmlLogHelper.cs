/*
 * Log storage choice, and a delegate that checks an identity name with a user id.
 */
namespace NormeRex.Security.Data.Models
{
    public enum LoggingMethod
    {
        None,
        SQLite,
        Xml
    }

    public delegate bool PolicyValidator(string identityName, string userId);
}
