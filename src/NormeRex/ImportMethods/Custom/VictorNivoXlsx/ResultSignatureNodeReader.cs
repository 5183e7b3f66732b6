namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class ResultSignatureNodeReader.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.SignatureNodeReaderBase" />
    internal class ResultSignatureNodeReader : SignatureNodeReaderBase
    {
        /// <summary>
        /// Gets the name of the section.
        /// </summary>
        /// <value>The name of the section.</value>
        protected override string SectionName { get; } = "RESULT SIGNATURES";

        #region Ctors and Dtor
        /// <summary>
        /// Reads the section headed "RESULT SIGNATURES", matched without regard to case.
        /// </summary>
        public ResultSignatureNodeReader(NodeWorksheet nodeWorksheet) 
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
            new NivoResultSignature(value);
        #endregion
    }
}
