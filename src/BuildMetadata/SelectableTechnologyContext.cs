/*
 * Exposes the detection technologies from the common settings as selectable values, and passes
 * type lookups through to a dependency container. The constructor reads the technology array from
 * the settings once and converts it once, so both exposed collections reflect the settings as they
 * were at construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using NormeRex.Constants;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace BuildMetadata
{
    internal class SelectableTechnologyContext : IExternalContext
    {
        private readonly IDependencyContainer container;
        private readonly ICommonSettings commonSettings;
        private readonly ProtocolWizardSettingsTechnology[] technologies;
        private readonly IEnumerable<ISelectableValue> detectionTechnologies;

        public SelectableTechnologyContext(IDependencyContainer container, ICommonSettings commonSettings)
        {
            this.container = container ?? throw new System.ArgumentNullException(nameof(container));
            this.commonSettings = commonSettings ?? throw new System.ArgumentNullException(nameof(commonSettings));

            technologies = CommonSettings.ProtocolWizardSettings.DetectionTechnologies;
            // This must follow the assignment above, because GetDetectionTechnologies reads
            // Technologies, which is still null before it.
            detectionTechnologies = GetDetectionTechnologies();
        }

        private IDependencyContainer Container { get { return container; } }
        private ICommonSettings CommonSettings { get { return commonSettings; } }
        public ProtocolWizardSettingsTechnology[] Technologies { get { return technologies; } }
        public IEnumerable<ISelectableValue> DetectionTechnologies { get { return detectionTechnologies; } }
        /// <summary>
        /// Each technology's Name is passed as both of the first two Selectable arguments. ToList
        /// materializes the list, so enumerating it later does not rerun the projection.
        /// </summary>
        private List<Selectable> GetDetectionTechnologies() { return Technologies.Select(t => new Selectable(t.Name, t.Name, StringHolder.Instance)).ToList(); }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event System.EventHandler<PropertyChangedEventArgs> PropertyChanged;
        /// <summary>
        /// Resolution is delegated to the container given to the constructor.
        /// </summary>
        public T Resolve<T>() { return Container.Resolve<T>(); }
    }
}
