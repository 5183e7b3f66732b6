using System;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Defines a new function that can be added to the parser.
    /// </summary>
    public class CustomFunctionDefinition
    {
        private readonly string _name;
        private readonly ContextualFunction _function;
        private readonly bool _isGroupListOperation;

        /// <summary>
        /// Creates a new instance of a custom function definition.
        /// </summary>
        /// <param name="name">The name of the function, used to identify it.</param>
        /// <param name="function">The function body, it represents a code chunk to be executed.</param>
        /// <param name="isGroupListOperation">Whether function is a group list operation.</param>
        /// <exception cref="ArgumentNullException">If the <paramref name="name"/> is null or empty, or <paramref name="function"/> is null.</exception>
        public CustomFunctionDefinition(string name, ContextualFunction function, bool isGroupListOperation = false)
        {
            // An empty name is rejected as well as null, and both raise ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            _name = name;
            // The delegate is required; a definition without a body is rejected here rather than
            // when the function is called.
            _function = function ?? throw new ArgumentNullException(nameof(function));
            // Only stored; this class attaches no behaviour to the flag, which only matters to
            // whatever expands group operations.
            _isGroupListOperation = isGroupListOperation;
        }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Gets the body of the function.
        /// </summary>
        public ContextualFunction Function => _function;

        /// <summary>
        /// Gets whether function is a group list operation. Group operations like &lt;%bmin([T1])%&gt; 
        /// will be expanded to multiple variables like line<sup>1</sup>[t1] = &lt;%value1, value2, value3%&gt; 
        /// which is simply a list of values separated by comma.
        /// </summary>
        public bool IsGroupListOperation => _isGroupListOperation;
    }
}
