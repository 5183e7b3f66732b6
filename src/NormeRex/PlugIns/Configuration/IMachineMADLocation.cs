/*
 * Machine MAD settings location adding four fixed child locations: Scripting, Security, Nivo and
 * ImportMethods.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IMachineMADLocation : IPrimitiveLocation
    {
        IPrimitiveLocation Scripting { get; }
        IPrimitiveLocation Security { get; }
        IPrimitiveLocation Nivo { get; }
        IPrimitiveLocation ImportMethods { get; }
    }
}
