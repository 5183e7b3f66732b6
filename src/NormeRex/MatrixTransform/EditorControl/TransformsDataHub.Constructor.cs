using System;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl
{
    public partial class TransformsDataHub
    {
        /// <summary>
        /// The hub is resolved from the protocol's container (AssayProtocolDataHub registers it, the editor
        /// control and the view models resolve it) and reads its services from that container. Written from its
        /// callers: which report types stand only once in a report is named nowhere, so none is kept single.
        /// </summary>
        public TransformsDataHub(IDependencyContainer container)
        {
            Container = container ?? throw new ArgumentNullException(nameof(container));
            SingletonReportTypes = Type.EmptyTypes;
        }
    }
}
