/*
 * Holds a fixed set of integer keys, each starting at the expression "x", and answers any other
 * key with Default; writes go through SetValue, so the key set never grows after construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace Helpers
{
    /// <summary>
    /// Maps integer keys to expressions, falling back to a default expression for unknown keys.
    /// </summary>
    internal class DefaultingLookup
    {
        private readonly Dictionary<int, string> _expressionMap;
        private string _default;

        public DefaultingLookup(IEnumerable<int> keys)
        {
            Default = "x";
            // Distinct drops repeated keys so ToDictionary does not throw; keys {1,1,2} give two
            // entries.
            _expressionMap = keys.Distinct().ToDictionary(key => key, key => "x");
        }

        private Dictionary<int, string> ExpressionMap
        {
            get => _expressionMap;
        }

        public string Default
        {
            get => _default;
            set => _default = value;
        }

        public string this[int key]
        {
            get
            {
                if (!ExpressionMap.ContainsKey(key)) return Default;
                return ExpressionMap[key];
            }
            set => SetValue(key, value);
        }

        // Only keys supplied at construction can be updated.
        private void SetValue(int key, string value)
        {
            // Writes to unknown keys are dropped silently: with keys {1,2}, setting this[5]
            // changes nothing and this[5] still returns Default.
            if (ExpressionMap.ContainsKey(key)) ExpressionMap[key] = value;
        }

        public string[] GetValues()
        {
            return ExpressionMap.Values.ToArray();
        }
    }
}
