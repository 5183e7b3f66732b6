using System;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl
{
    public partial class TransformsDataHub
    {
        /// <summary>
        /// The hub is resolved from the protocol's container (AssayProtocolDataHub registers it, the editor
        /// control and the view models resolve it) and reads its services from that container. No report type is
        /// kept single in a report (SingletonReportTypes is empty).
        /// </summary>
        public TransformsDataHub(IDependencyContainer container)
        {
            Container = container ?? throw new ArgumentNullException(nameof(container));
            SingletonReportTypes = Type.EmptyTypes;
        }
    }
}
