/*
 * Immutable pairing of a variable name with its Variable value. VariableDictionary reads these
 * pairs to fill its entries.
 */
using NormeRex.PlugIns.Expressions;

namespace Generated
{
    class VariableBinding
    {
        private readonly string _name;
        private readonly Variable _value;

        public VariableBinding(string name, Variable value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public Variable Value
        {
            get { return _value; }
        }
    }
}
