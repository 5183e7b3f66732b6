/*
 * Node for an operation header together with the property rows that follow it. The public
 * constructor widens the header's address from its start row to the given end row and keeps the
 * header's details and order. It builds the matching OperationDeclaration from those details, that
 * order and the given properties.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationDeclarationNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.OperationHeaderNode" />
    internal class OperationDeclarationNode : OperationHeaderNode
    {
        /// <summary>
        /// Gets the operation declaration.
        /// </summary>
        /// <value>The operation declaration.</value>
        public OperationDeclaration OperationDeclaration { get; }

        #region Ctors and Dtor
        public OperationDeclarationNode(OperationHeaderNode headerNode, int endRow, OperationProperties properties)
            : this(headerNode.Details, headerNode.Order, new NodeAddress(headerNode.Address.NodeWorksheet, headerNode.StartRow, endRow), properties)
        {
        }

        private OperationDeclarationNode(OperationDetails details, int order, NodeAddress address, OperationProperties properties)
            : base(address, details, order)
        {
            OperationDeclaration = new OperationDeclaration(details, order, properties);
        }
        #endregion
    }
}
