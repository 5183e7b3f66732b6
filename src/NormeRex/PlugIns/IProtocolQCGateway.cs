/*
 * Reads, writes and removes a protocol's quality control object; Set includes it in the report
 * only when asked, since the flag defaults to false.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    public interface IProtocolQCGateway
    {
        bool Exists();
        bool IsIncludedToReport();
        Data.Xml.QualityControl Get();
        void Set(Data.Xml.QualityControl qualityControl, bool includeToReport = false);
        void Remove();
    }
}
