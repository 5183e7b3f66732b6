/*
 * Holds one parsed argument piece: its matched parameter type, position, name, text and whether it
 * was quoted. All values are set once in the constructor and are read-only afterwards.
 */
using System;

using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Expressions.Arguments
{
    public class RawArgument
    {
        private readonly ParameterType _type;
        private readonly int _index;
        private readonly string _name;
        private readonly string _value;
        /// <summary>
        /// Defaults to false. The parser rejects a quoted value when the parameter type is Double.
        /// </summary>
        private readonly bool _isQuotedString;
        public RawArgument(ParameterType type, int index, string name, string value, bool isQuotedString = false)
        {
            _type = type;
            _index = index;
            _name = name;
            _value = value;
            _isQuotedString = isQuotedString;
        }
        public ParameterType Type => _type;
        public int Index => _index;
        public string Name => _name;
        public string Value => _value;
        public bool IsQuotedString => _isQuotedString;
    }
}
