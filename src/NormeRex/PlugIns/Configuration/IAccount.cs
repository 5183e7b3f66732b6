/*
 * Describes an account by its name and whether it is authenticated.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IAccount
    {
        bool IsAuthenticated { get; }
        string Name { get; }
    }
}
