namespace NormeRex.Desktop.Controls
{
    // Also declared in MacrosEditorControl.2.xaml.cs, the other version's code-behind, which is not built.
    public delegate void ExpressionChangedDelegate(string oldValue, string newValue);
}
