/*
 * Converts between Windows account identity names and their SIDs, in both directions.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    public interface IWinUsers
    {
        string GetUserIdentityNameBySid(string sid);

        string GetUserSid(string identityName);
    }
}
