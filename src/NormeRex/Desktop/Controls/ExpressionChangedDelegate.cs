namespace NormeRex.Desktop.Controls
{
    // Also declared in MacrosEditorControl.WithExpressionChanged.xaml.cs, the other version's code-behind, which is not built.
    public delegate void ExpressionChangedDelegate(string oldValue, string newValue);
}
