using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// The constructors the column model factory calls: a new transform content column, or one
    /// loaded from a stored column (its container and content item).
    /// </summary>
    internal partial class TransformContentColumnModel
    {
        public TransformContentColumnModel(IProtocolContext context) : this(context, null)
        {
        }

        /// <summary>
        /// A stored content id that the protocol no longer offers leaves no item selected, so
        /// Validate asks for one.
        /// </summary>
        public TransformContentColumnModel(TransformContentColumn tc, IProtocolContext context)
            : this(context, tc.ContainerSpecified ? tc.Container : null)
        {
            this.Name = tc.Name;
            this.SelectedContentItem = this._contentItems.FirstOrDefault(c => c.Value == tc.TransformContentId);
        }
    }
}
