/*
 * Templated WPF control for editing a sample table's columns inside a dialog. It owns a
 * ColumnCollectionModel, uses it as its DataContext and exposes it as IColumnEditorContext. When
 * the template is applied, it finds the named Save and Discard buttons and makes them close the
 * hosting window with a true or false DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls
{
    public class SampleTableColumnsEditor : Control
    {
        static SampleTableColumnsEditor()
        {
            // The default style is looked up by this type's key, so the control's look comes from
            // its theme style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SampleTableColumnsEditor),
                new FrameworkPropertyMetadata(typeof(SampleTableColumnsEditor)));
        }

        private ColumnCollectionModel Controller { get; } = new ColumnCollectionModel();

        public SampleTableColumnsEditor()
        {
            // The DataContext is set in the constructor so that template bindings resolve against
            // the controller as soon as the template loads.
            this.DataContext = this.Controller;
        }

        public IColumnEditorContext EditorContext => this.Controller;

        private Button SaveButton { get; set; }

        private Button DiscardButton { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.InitSaveButton();
            this.InitDiscardButton();
        }

        private void InitSaveButton()
        {
            // OnApplyTemplate can run more than once, so the handler is removed from the old
            // button first. Otherwise the old part would still trigger a save.
            if (this.SaveButton != null)
            {
                this.SaveButton.Click -= this.OnSaveChanges;
            }

            // If the template has no part with this name, the cast gives null and no handler is
            // attached.
            this.SaveButton = this.GetTemplateChild("SaveButton") as Button;
            if (this.SaveButton != null)
            {
                this.SaveButton.Click += this.OnSaveChanges;
            }
        }

        private void InitDiscardButton()
        {
            if (this.DiscardButton != null)
            {
                this.DiscardButton.Click -= this.OnDiscardChanges;
            }

            this.DiscardButton = this.GetTemplateChild("DiscardButton") as Button;
            if (this.DiscardButton != null)
            {
                this.DiscardButton.Click += this.OnDiscardChanges;
            }
        }

        private void OnSaveChanges(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes that window and
            // returns true to its caller.
            Window.GetWindow(this).DialogResult = true;
        }

        private void OnDiscardChanges(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = false;
        }
    }
}
