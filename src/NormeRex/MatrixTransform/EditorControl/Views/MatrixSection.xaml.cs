/*
 * Code-behind for the matrix section, whose only addition is a bindable IsReadOnly flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Views
{
    /// <summary>
    /// Interaction logic for MatrixSection.xaml
    /// </summary>
    internal partial class MatrixSection
    {
        public MatrixSection()
        {
            InitializeComponent();
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Registered as a dependency property so that XAML can bind or style it. It defaults to
        /// false, so the section is editable unless it is set.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(MatrixSection), new PropertyMetadata(false));
    }
}
