/*
 * Root of stored settings, split into a machine-scope location and a user-scope location.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IPrimitiveStorage
    {
        IMachineLocation Machine { get; }
        IUserLocation User { get; }
    }
}
