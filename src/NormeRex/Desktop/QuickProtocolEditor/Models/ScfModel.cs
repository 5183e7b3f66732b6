using NormeRex.Data.Xml;

namespace NormeRex.Desktop.QuickProtocolEditor.Models
{
    /// <summary>
    /// A standard curve fit transform of the protocol with the name the editor shows for it.
    /// </summary>
    public class ScfModel
    {
        public string Name { get; set; }

        public Transform Transform { get; set; }
    }
}
