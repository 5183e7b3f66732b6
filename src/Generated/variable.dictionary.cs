/*
 * A string-keyed map of expression variables that can be filled from a sequence of name/value
 * bindings.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.Expressions;

namespace Generated
{
    class VariableDictionary : Dictionary<string, Variable>
    {
        public VariableDictionary()
        {
            
        }

        public VariableDictionary(IEnumerable<VariableBinding> vars)
            : this()
        {
            if (vars == null)
                throw new ArgumentNullException("vars");

            //convenience method for joining other dictionaries
            foreach (var item in vars)
            {
                // Indexer assignment is used, so a later binding with a repeated name overwrites
                // the earlier one instead of throwing as Add would.
                this[item.Name] = item.Value;
            }
        }
    }
}
