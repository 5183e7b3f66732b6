namespace NormeRex.Desktop.Controls
{
    // Declared also in MacrosEditorControl.WithExpressionChanged.xaml.cs, the other version's code-behind, which is not built.
    public delegate void ExpressionChangedDelegate(string oldValue, string newValue);
}
