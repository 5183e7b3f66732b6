/*
 * Signature whose metadata entry, built by GetMeta, has the key "Measurement Protocol Signatures"
 * and the signature text as its value.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class NivoProtocolSignature.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NivoSignature" />
    internal class NivoProtocolSignature : NivoSignature
    {
        protected override string Key { get; } = "Measurement Protocol Signatures";
        public NivoProtocolSignature(string value) 
            : base(value)
        {
        }
    }
}
