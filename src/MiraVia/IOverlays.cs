/*
 * Declares an element count that XML serialization leaves out.
 */
using System.Xml.Serialization;

namespace MiraVia
{
    public interface IOverlays
    {
        [XmlIgnore]
        int Count { get; }
    }
}
