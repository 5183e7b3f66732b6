namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class ProtocolSignatureNodeReader.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.SignatureNodeReaderBase" />
    internal class ProtocolSignatureNodeReader : SignatureNodeReaderBase
    {
        /// <summary>
        /// Gets the name of the section.
        /// </summary>
        /// <value>The name of the section.</value>
        protected override string SectionName { get; } = "PROTOCOL SIGNATURES"; 

        #region Ctors and Dtor
        /// <summary>
        /// Reads the section headed "PROTOCOL SIGNATURES", matched without regard to case.
        /// </summary>
        public ProtocolSignatureNodeReader(NodeWorksheet nodeWorksheet) 
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region Overrides of SignatureNodeReaderBase

        /// <summary>
        /// Creates the signature.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>NivoSignature.</returns>
        protected override NivoSignature CreateSignature(string value) => 
            new NivoProtocolSignature(value);
        #endregion
    }
}
