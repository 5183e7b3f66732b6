namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationHeaderNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeBase" />
    internal class OperationHeaderNode : NodeBase
    {
        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>The details.</value>
        public OperationDetails Details { get; }

        /// <summary>
        /// Gets the order.
        /// </summary>
        /// <value>The order.</value>
        public int Order { get; }
        #region Constructors and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationHeaderNode" /> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="details">The details.</param>
        /// <param name="order">The order.</param>
        public OperationHeaderNode(NodeAddress address, OperationDetails details, int order)
            : base(address)
        {
            // An order of 0 means the heading had no number before OPERATION.
            Details = details;
            Order = order;
        }
        #endregion
    }
}
