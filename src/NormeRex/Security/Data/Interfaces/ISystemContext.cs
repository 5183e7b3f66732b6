/*
 * Exposes whether the current user is a Windows administrator.
 */
namespace NormeRex.Security.Data.Interfaces
{
    public interface ISystemContext
    {
        bool IsCurrentUserWinAdmin { get; }
    }
}
