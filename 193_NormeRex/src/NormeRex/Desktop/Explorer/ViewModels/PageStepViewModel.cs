using JetBrains.Annotations;
using GalaSoft.MvvmLight.Command;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    /// <summary>
    /// Page step with no configuration of its own; only derived types can construct it.
    /// </summary>
    public class PageStepViewModel : StepViewModelBase
    {
        protected PageStepViewModel([NotNull] IDependencyContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// No configuration to report, so null is returned and ApplyConfiguration ignores whatever
        /// it receives.
        /// </summary>
        public override object GetActualConfiguration()
        {
            return null;
        }

        public override void ApplyConfiguration(object configuration)
        {
        }
    }
}
