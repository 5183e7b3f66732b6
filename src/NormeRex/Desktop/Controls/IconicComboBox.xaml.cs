/*
 * Adds an Icon image source to the fixed-header combo box, with the rest of its look defined in
 * its XAML markup.
 */
namespace NormeRex.Desktop.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for IconicComboBox.xaml
    /// </summary>
    public partial class IconicComboBox : CustomHeaderComboBox
    {
        public IconicComboBox()
        {
            // Loads the companion markup; the inherited static header template is applied later,
            // in OnApplyTemplate.
            InitializeComponent();
        }

        /// <summary>
        /// It has no change callback and a null default; nothing in this class reads Icon.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
                                                                                             "Icon",
                                                                                             typeof(ImageSource), typeof(IconicComboBox),
                                                                                             new UIPropertyMetadata(propertyChangedCallback: null)
                                                                                            );

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
