/*
 * Extends the read-only quality control gateway with Set and Remove operations.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    public interface IQCGateway : IReadOnlyQCGateway
    {
        void Set(Data.Xml.QualityControl qualityControl);

        void Remove();
    }
}
