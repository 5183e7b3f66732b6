/*
 * Base for one-row key/value property readers. Subclasses supply the key test and the node
 * factory, and the sealed methods fix how the key is read (the trimmed first cell) and how the
 * value is read (the trimmed next value from column 1).
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal abstract class KeyValueNodeReaderBase : NodeReaderBase
    {
        #region Ctors and Dtor
        protected KeyValueNodeReaderBase(NodeWorksheet nodeWorksheet)
            : base(nodeWorksheet)
        {
        }
        #endregion
        #region Abstract methods
        protected abstract bool IsKey(string value);

        protected abstract NodeBase CreateNode(NodeAddress address, string value);
        #endregion
        #region INodeReader

        public sealed override bool IsMatch(int row)
        {
            var key = GetCellValue(row, 0).Trim();
            return IsKey(key);
        }

        public sealed override bool TryParse(int row, out NodeBase node)
        {
            node = null;
            var value = GetNextValue(row, 1).Trim();
            // A matched key with an empty value returns false, which makes
            // NodeProviderBase.Enumerate throw for that row.
            if (string.IsNullOrEmpty(value))
                return false;
            node = CreateNode(NodeWorksheet.GetAddress(row, row), value);
            return true;
        }
        #endregion
    }
}
