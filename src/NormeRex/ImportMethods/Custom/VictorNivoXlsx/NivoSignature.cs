using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class NivoSignature.
    /// </summary>
    internal abstract class NivoSignature
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        private string Value { get; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        protected abstract string Key { get; }

        /// <summary>
        /// Stores the joined section text, which is turned into metadata under the subclass key.
        /// </summary>
        protected NivoSignature(string value)
        {
            Value = value;
        }

        public MetaData GetMeta() => 
            MetaDataHelper.Create(Key, Value);
    }
}
