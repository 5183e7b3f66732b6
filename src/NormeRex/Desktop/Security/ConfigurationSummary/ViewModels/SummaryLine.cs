/*
 * Holds one immutable row of a configuration summary: a header, a bare key, or a key with a value,
 * plus an indent level. Only Key is formatted, and it indents nested rows with four spaces per
 * level and a bullet.
 */
using System.Text;

namespace NormeRex.Desktop.Security.ConfigurationSummary.ViewModels
{
    public class SummaryLine
    {
        private const string _indentBase = "    ";
        private const string _indentBullet = "•";
        private readonly string _key;

        private readonly bool _isHeader;
        private readonly string _value;
        private readonly int _indentLevel;

        /// <summary>
        /// All public constructors delegate here, and nothing changes the fields afterwards.
        /// </summary>
        private SummaryLine(string key, bool isHeader = false, string value = null, int indentLevel = 0)
        {
            _key = key;
            _isHeader = isHeader;
            _value = value;
            _indentLevel = indentLevel;
        }

        /// <summary>
        /// A call with a single string picks this overload over the optional-int one, so it always
        /// yields a header with no value at level 0.
        /// </summary>
        public SummaryLine(string header) : this(header, true)
        {
        }

        public SummaryLine(string key, int indentLevel = 0) : this(key, false, null, indentLevel)
        {
        }

        public SummaryLine(string key, string value, int indentLevel = 0) : this(key, false, value, indentLevel)
        {
        }

        public string Key
        {
            get
            {
                // Level zero or negative returns the key as given, without a bullet.
                if (IndentLevel < 1)
                {
                    return _key;
                }

                // Insert repeats the base IndentLevel times; for example, level 2 with key "Port"
                // gives eight spaces, then "• Port".
                StringBuilder indentLevelString = new StringBuilder().Insert(0, _indentBase, IndentLevel);
                return $"{indentLevelString}{_indentBullet} {_key}";
            }
        }

        public bool IsHeader => _isHeader;

        public string Value => _value;

        public int IndentLevel => _indentLevel;
    }
}
