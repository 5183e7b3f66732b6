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

        /// <summary>
        /// The page's quantification manager, where it has one (none of the Explorer's pages has).
        /// </summary>
        public virtual object QuantificationManager => null;

        /// <summary>
        /// The instrument launcher's view model, on the Nivo page only.
        /// </summary>
        public virtual object Nivo => null;
    }
}
