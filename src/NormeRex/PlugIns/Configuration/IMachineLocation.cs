/*
 * Machine-scope settings location with fixed FolderPoll and MAD child locations.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IMachineLocation : IPrimitiveLocation
    {
        IPrimitiveLocation FolderPoll { get; }
        IMachineMADLocation MAD { get; }
    }
}
