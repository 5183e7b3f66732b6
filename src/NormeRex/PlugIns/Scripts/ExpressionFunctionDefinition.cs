/*
 * Immutable record that pairs a function name with its ExpressionFunc delegate and a group list
 * operation flag. A null name or delegate is rejected at construction, so both getters return
 * non-null values.
 */
using System;

namespace NormeRex.PlugIns.Scripts
{
    public class ExpressionFunctionDefinition
    {
        private readonly string _name;
        private readonly ExpressionFunc _func;
        private readonly bool _isGroupListOperation;

        public ExpressionFunctionDefinition(string name, ExpressionFunc func, bool isGroupListOperation)
        {
            _name = name ?? throw new ArgumentNullException(nameof(name));
            _func = func ?? throw new ArgumentNullException(nameof(func));
            _isGroupListOperation = isGroupListOperation;
        }

        public string Name => _name;

        public ExpressionFunc Func => _func;

        public bool IsGroupListOperation => _isGroupListOperation;
    }
}
