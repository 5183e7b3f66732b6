namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationDefinitionNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationHeaderNode" />
    internal class OperationDefinitionNode : OperationHeaderNode
    {
        /// <summary>
        /// Gets the name of the matrix.
        /// </summary>
        /// <value>The name of the matrix.</value>
        public string MatrixName { get; }

        #region Constructors and Destructor
        /// <summary>
        /// Widens the heading node's range to end at endRow, keeping the heading's start row.
        /// </summary>
        public OperationDefinitionNode(OperationHeaderNode headerNode, int endRow, string matrixName) 
            : this(headerNode.Details, headerNode.Order, new NodeAddress(headerNode.Address.NodeWorksheet, headerNode.StartRow, endRow), matrixName)
        {
        }

        public OperationDefinitionNode(OperationDetails details, int order, NodeAddress address, string matrixName) :
            base(address, details, order)
        {
            MatrixName = matrixName;
        }
        #endregion
    }
}
