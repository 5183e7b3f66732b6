/*
 * Names the layouts GetStructure can report; None means unsupported.
 */
namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal enum KnownStructure
    {
        None,
        Endpoint,
        DualEndpoint,
        Kinetics
    }
}
