/*
 * Lets a combo box show a fixed template in its selection area, whatever item is selected. The
 * template is pushed into the template part named "contentPresenter" from two places. The
 * property-change callback covers changes made after the template is applied. OnApplyTemplate
 * covers a value that was set before that part existed.
 */
namespace NormeRex.Desktop.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class CustomHeaderComboBox : ComboBox
    {
        public CustomHeaderComboBox()
        {
        }

        public static readonly DependencyProperty SelectionBoxStaticItemTemplateProperty = DependencyProperty.Register(
                                                                                                                       nameof(SelectionBoxStaticItemTemplate),
                                                                                                                       typeof(DataTemplate),
                                                                                                                       typeof(CustomHeaderComboBox),
                                                                                                                       new UIPropertyMetadata(default(DataTemplate),
                                                                                                                                              PropertyChangedCallback)
                                                                                                                      );

        private static void PropertyChangedCallback(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = s as CustomHeaderComboBox;
            var template = e.NewValue as DataTemplate;
            // A null template returns early, so clearing the property leaves the previously
            // applied template on the presenter.
            if (comboBox == null || template == null)
            {
                return;
            }
            // Before the control template is applied, there is no presenter yet; the value waits
            // in the property until OnApplyTemplate copies it.
            if (comboBox.Presenter != null)
            {
                comboBox.Presenter.ContentTemplate = template;
            }
            comboBox.SetCurrentValue(SelectionBoxStaticItemTemplateProperty, template);
        }

        /// <summary>
        /// This is null until OnApplyTemplate runs, and null again if the applied template has no
        /// ContentPresenter named "contentPresenter".
        /// </summary>
        private ContentPresenter? Presenter { get; set; }
        public DataTemplate? SelectionBoxStaticItemTemplate
        {
            get => (DataTemplate)GetValue(SelectionBoxStaticItemTemplateProperty);
            set => SetValue(SelectionBoxStaticItemTemplateProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The presenter is looked up on every template application, so a replaced control
            // template gets the static template on its new presenter.
            Presenter = GetTemplateChild("contentPresenter") as ContentPresenter;
            
            if(SelectionBoxStaticItemTemplate != null)
            {
                if(Presenter != null)
                {
                    Presenter.ContentTemplate = SelectionBoxStaticItemTemplate;
                }
            }
        }


    }
}
