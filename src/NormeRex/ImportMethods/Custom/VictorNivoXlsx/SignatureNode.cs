namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class SignatureNode.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeBase" />
    internal class SignatureNode : NodeBase
    {
        /// <summary>
        /// Gets the signature.
        /// </summary>
        /// <value>The signature.</value>
        public NivoSignature Signature { get; }
        #region Ctors and Dtor
        /// <summary>
        /// Spans the heading row through the blank row that ended the section.
        /// </summary>
        public SignatureNode(NodeAddress address, NivoSignature signature)
            : base(address)
        {
            Signature = signature;
        }
        #endregion
    }
}
