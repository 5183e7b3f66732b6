/*
 * Read access to a quality control object, observable so subscribers receive QualityControl
 * values.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    public interface IReadOnlyQCGateway : IObservable<Data.Xml.QualityControl>
    {
        bool Exists();
        Data.Xml.QualityControl Get();
    }
}
