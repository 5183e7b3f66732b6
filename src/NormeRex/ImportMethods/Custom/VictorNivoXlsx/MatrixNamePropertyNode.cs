namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class MatrixNamePropertyNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeBase" />
    internal class MatrixNamePropertyNode : NodeBase
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; }

        #region Ctors and Dtor
        /// <summary>
        /// Initializes a new instance of the <see cref="MatrixNamePropertyNode"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="name">The name.</param>
        public MatrixNamePropertyNode(NodeAddress address, string name)
            : base(address)
        {
            // Keeps the raw value text; an operation may collect several of these names, one per
            // matching row.
            Name = name;
        }
        #endregion
    }
}
