/*
 * Chooses the wizard step's DataTemplate from the runtime type of the step view model. The
 * template properties are set from markup.
 */
using NormeRex.Desktop.QualityControl.Wizard.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Support {
    internal class StepTemplateSelector : DataTemplateSelector {
        public DataTemplate DataSpecificationStepTemplate { get; set; }
        public DataTemplate ObservationStepTemplate { get; set; }
        public DataTemplate FinishStepTemplate { get; set; }
        public DataTemplate StubStepTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item as DataSpecificationStepViewModel != null) {
                return DataSpecificationStepTemplate;
            }
            if (item as ObservationStepViewModel != null) {
                return ObservationStepTemplate;
            }
            if (item as FinishStepViewModel != null) {
                return FinishStepTemplate;
            }
            // Every item that matches none of the three types gets the stub template, and so does
            // null.
            return StubStepTemplate;
        }
    }
}
