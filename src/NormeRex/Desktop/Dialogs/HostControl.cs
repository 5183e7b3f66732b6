/*
 * Defines a lookless WPF control that hosts a wizard: it exposes the wizard view model and a step
 * template selector as dependency properties, and its visual tree comes from a style keyed on its
 * type.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Dialogs
{
    public class HostControl : Control
    {
        /// <summary>
        /// The static constructor fills the static readonly property fields before any instance
        /// exists; both properties default to null.
        /// </summary>
        static HostControl()
        {
            StepTemplateSelectorProperty = DependencyProperty.Register("StepTemplateSelector", typeof(DataTemplateSelector), typeof(HostControl), new PropertyMetadata(null));
            WizardViewModelProperty = DependencyProperty.Register("WizardViewModel", typeof(WizardViewModel), typeof(HostControl), new PropertyMetadata(null));

            // Without this override the base Control style would apply instead.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HostControl), new FrameworkPropertyMetadata(typeof(HostControl)));
        }


        public DataTemplateSelector StepTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(StepTemplateSelectorProperty); }
            set { SetValue(StepTemplateSelectorProperty, value); }
        }

        public WizardViewModel WizardViewModel
        {
            get { return (WizardViewModel)GetValue(WizardViewModelProperty); }
            set { SetValue(WizardViewModelProperty, value); }
        }


        public static readonly DependencyProperty StepTemplateSelectorProperty;
        public static readonly DependencyProperty WizardViewModelProperty;
    }
}
