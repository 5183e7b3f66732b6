/*
 * Adds container selection to a column model: the constructor copies the context's containers and
 * picks a starting one, a view switches entries by index, and subclasses read the selection and
 * the suffix helper to build names and data.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    internal abstract class ContainerBasedColumnModelBase<T> : ColumnModelBase<T>
        where T : SampleTableColumnBase
    {
        private readonly List<ISelectableValue<int>> _containerIds;


        /// <summary>
        /// With no context the list is empty and nothing is selected. A requested id that is
        /// missing from the list keeps the first entry, so ids 1 and 2 with containerId 5 leave 1
        /// selected.
        /// </summary>
        protected ContainerBasedColumnModelBase(IProtocolContext context, int? containerId) : base(context) {
            CanSelectContainerId = context?.Measurements.UsePlexContainers == true;
            _containerIds = context?.ContainerIds.ToList() ?? new List<ISelectableValue<int>>();
            SelectedContainerId = _containerIds.FirstOrDefault();

            if (containerId != null) {
                SelectedContainerId = _containerIds.FirstOrDefault(c => c.Value == containerId.Value) ?? SelectedContainerId;
            }
        }


        public IEnumerable<ISelectableBase> ContainerIds => _containerIds;

        public int SelectedContainerIdIndex {
            get => _containerIds.IndexOf(SelectedContainerId);
            set {
                if (value < 0 || value >= _containerIds.Count) return;

                SelectedContainerId = _containerIds[value];
                RaisePropertyChanged(nameof(SelectedContainerIdIndex));
                // DisplayName is raised too, because subclass display names can include the
                // container suffix.
                RaisePropertyChanged(nameof(DisplayName));
            }
        }


        protected ISelectableValue<int> SelectedContainerId { get; set; }

        public bool CanSelectContainerId { get; }

        protected string GetContainerSuffix(ISelectableValue<int> container) {
            return CanSelectContainerId && container.Value > 0 ? $" [{container.DisplayName}]" : string.Empty;
        }
    }
}
