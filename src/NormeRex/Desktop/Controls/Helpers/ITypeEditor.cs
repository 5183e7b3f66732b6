using System.Windows;

namespace NormeRex.Desktop.Controls.Helpers
{
    /// <summary>
    /// Makes the editing control of a property grid row (Create), binds it to the row (Attach) and releases
    /// it again (Detach).
    /// </summary>
    public interface ITypeEditor
    {
        void Attach(DependencyObject editor, IPropertyItem property);

        DependencyObject Create(IPropertyItem property);

        void Detach(DependencyObject editor);
    }
}
