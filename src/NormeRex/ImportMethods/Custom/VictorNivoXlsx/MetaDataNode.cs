using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MetaDataNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeBase" />
    internal class MetaDataNode : NodeBase
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaDataNode"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="metaData">The meta data.</param>
        public MetaDataNode(NodeAddress address, MetaData metaData) 
            : base(address)
        {
            // Stored as built by MetaDataHelper from the trimmed label and the joined value.
            MetaData = metaData;
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the meta data.
        /// </summary>
        /// <value>The meta data.</value>
        public MetaData MetaData { get; }
        #endregion
    }
}
