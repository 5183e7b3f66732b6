/*
 * Signature whose metadata entry, built by GetMeta, has the key "Measurement Results Signatures"
 * and the signature text as its value.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class NivoResultSignature.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NivoSignature" />
    internal class NivoResultSignature : NivoSignature
    {
        protected override string Key { get; } = "Measurement Results Signatures";
        public NivoResultSignature(string value)
            : base(value)
        {
        }
    }
}
