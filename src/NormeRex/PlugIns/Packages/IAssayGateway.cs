/*
 * Defines one call that returns an assay object from the NormeRex.Data.Xml types.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Packages
{
    public interface IAssayGateway
    {
        assay Get();
    }
}
