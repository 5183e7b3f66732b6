/*
 * Lets a XAML string be set or bound on a RichTextBox, and replaces the box's whole document with
 * the parsed result each time the value changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace NormeRex.Common.Desktop.RCL
{
    /// <summary>
    /// Attached property that binds a XAML string to the document of a RichTextBox.
    /// </summary>
    public class RichTextBoxHelper : DependencyObject
    {
        /// <summary>
        /// Registered with FlowDocument as the owner type and one-way by default; nothing here
        /// writes edits made in the box back into the string.
        /// </summary>
        public static readonly DependencyProperty DocumentXamlProperty =
            DependencyProperty.RegisterAttached(
            "DocumentXaml",
            typeof(string),
            typeof(FlowDocument),
            new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = false,
                PropertyChangedCallback = (obj, e) =>
                {
                    // The target must be a RichTextBox and the string must parse to a FlowDocument
                    // root, or the casts throw inside the change callback.
                    var richTextBox = (RichTextBox)obj;
                    string xaml = GetDocumentXaml(richTextBox);

                    FlowDocument doc = (FlowDocument)XamlReader.Parse(xaml);
                    richTextBox.Document = doc;
                }
            }
        );

        public static string GetDocumentXaml(DependencyObject obj)
        {
            return (string)obj.GetValue(DocumentXamlProperty);
        }

        public static void SetDocumentXaml(
          DependencyObject obj, string value)
        {
            obj.SetValue(DocumentXamlProperty, value);
        }
    }
}
