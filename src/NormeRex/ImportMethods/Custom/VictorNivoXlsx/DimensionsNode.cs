using System;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class DimensionsNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeBase" />
    internal class DimensionsNode : NodeBase
    {
        /// <summary>
        /// Gets the dimensions.
        /// </summary>
        /// <value>The dimensions.</value>
        public Dimensions Dimensions { get; }

        #region Ctors and Dtor
        /// <summary>
        /// Initializes a new instance of the <see cref="DimensionsNode"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="dimensions">The dimensions.</param>
        /// <exception cref="ArgumentNullException">dimensions</exception>
        public DimensionsNode(NodeAddress address, Dimensions dimensions)
            : base(address)
        {
            // Dimensions are required; a node without them is rejected at construction.
            Dimensions = dimensions ?? throw new ArgumentNullException(nameof(dimensions));
        }
        #endregion
    }
}
