/*
 * User-scope settings location with one fixed MAD child location.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IUserLocation : IPrimitiveLocation
    {
        IUserMADLocation MAD { get; }
    }
}
