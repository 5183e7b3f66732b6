using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl
{
    /// <summary>
    /// The corrector's piece that picks the transforms whose settings hold an expression.
    /// </summary>
    internal partial class TransformOutputVariableCorrector
    {
        private static bool HasHasExpression(Transform transform) => transform.Settings?.Item is IHasExpression;
    }
}
