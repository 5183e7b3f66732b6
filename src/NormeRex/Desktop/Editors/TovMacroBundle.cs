using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.MatrixTransform;
using NormeRex.Macro;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
    /// <summary>
    /// The transform output variables (TOVs) an expression may name, as macros for the expression
    /// editor: those of the transforms before the context's transform, and its own when
    /// includeCurrentTransform is set. Each macro is the variable's name, valued by its expression.
    /// </summary>
    public class TovMacroBundle : FixedMacroBundle
    {
        public TovMacroBundle(IEvaluationContext context, bool includeCurrentTransform)
            : base(KnownMacroStyles.Pure, GetMacros(context, includeCurrentTransform))
        {
        }

        private static IEnumerable<IMacro> GetMacros(IEvaluationContext context, bool includeCurrentTransform)
        {
            IEnumerable<TransformOutputVariable> variables = context?.TransformContext?.GetVariables(context.UTransformIndex - 1, includeCurrentTransform);
            return (variables ?? Enumerable.Empty<TransformOutputVariable>())
                .Select(variable => (IMacro)new FixedMacro(variable.Name, "Transform output variable", variable.Value));
        }
    }
}
