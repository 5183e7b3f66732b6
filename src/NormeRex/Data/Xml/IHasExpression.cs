namespace NormeRex.Data.Xml {
    /// <summary>
    /// A model element holding an expression that may name transform outputs (used by
    /// TransformOutputVariableCorrector, which renumbers those names when a transform is added or removed).
    /// </summary>
    public interface IHasExpression {
        string Expression { get; set; }
    }

    public partial class TransformSettingsMatrixExpression : IHasExpression { }

    public partial class TransformSettingsDualMatrixExpression : IHasExpression { }
}
