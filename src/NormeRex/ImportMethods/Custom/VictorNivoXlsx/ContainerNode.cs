namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class ContainerNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeBase" />
    internal class ContainerNode : NodeBase
    {
        #region Ctors and Dtor
        /// <summary>
        /// Records the container index and id read at this row.
        /// </summary>
        public ContainerNode(NodeAddress address, ContainerData containerData)
            : base(address)
        {
            ContainerData = containerData;
        }
        #endregion

        /// <summary>
        /// Gets the container data.
        /// </summary>
        /// <value>The container data.</value>
        public ContainerData ContainerData { get; }
    }
}
