using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// The constructors the column model factory calls: a new matrix column, or one loaded from a
    /// stored column (its container, matrix and display styles).
    /// </summary>
    internal partial class MatrixColumnModel
    {
        public MatrixColumnModel(IProtocolContext context) : this(context, null) {
        }

        /// <summary>
        /// A stored matrix id that no matrix of the protocol has leaves SelectedMatrix null, so
        /// Validate reports the id.
        /// </summary>
        public MatrixColumnModel(MatrixColumn mc, IProtocolContext context)
            : this(context, mc.ContainerSpecified ? mc.Container : null) {
            OriginalModel = mc;
            Name = mc.Name;
            SelectedMatrix = _matrices.FirstOrDefault(m => m.Value == mc.MatrixId);
            SelectedXYDisplayType = _xyDisplayTypes.FirstOrDefault(t => t.Value == mc.XYData) ?? SelectedXYDisplayType;
            SelectedScanDisplayType = _scanDisplayTypes.FirstOrDefault(t => t.Value == mc.ScanData) ?? SelectedScanDisplayType;
        }
    }
}
