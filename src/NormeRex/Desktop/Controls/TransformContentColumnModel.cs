/*
 * Edit model for a column that shows one transform content item, optionally tied to a container.
 * The selectable items come from TransformContentEnumerator once, at construction. The view picks
 * one by index, and that choice drives the default display name, validation and the
 * TransformContentColumn built by GetDataModel. Clone copies the model by round-tripping through
 * that data model.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    internal partial class TransformContentColumnModel : ContainerBasedColumnModelBase<TransformContentColumn>
    {
        /// <summary>
        /// This list is filled once in the constructor. Later changes to the protocol's transforms
        /// are not reflected until a new model is built.
        /// </summary>
        private readonly List<ISelectableValue> _contentItems;

        private TransformContentColumnModel(IProtocolContext context, int? containerId)
            : base(context, containerId)
        {
            this.TransformContentEnumerator = new TransformContentEnumerator(context);
            // ToList runs the enumeration once, so indexes stay stable between the getter and the
            // setter.
            this._contentItems = this.TransformContentEnumerator.EnumerateColumns().ToList();
            // When no items are available, the selection stays null, which Validate reports.
            this.SelectedContentItem = this._contentItems.FirstOrDefault();
        }

        private TransformContentEnumerator TransformContentEnumerator { get; }

        public IEnumerable<ISelectableBase> ContentItems => this._contentItems;

        public int SelectedContentItemIndex
        {
            // This returns -1 when there is no selection, for example when the list is empty.
            get => this._contentItems.IndexOf(this.SelectedContentItem);

            set
            {
                if (value < 0 || value >= this._contentItems.Count)
                {
                    return;
                }

                this.SelectedContentItem = this._contentItems[value];
                this.RaisePropertyChanged(nameof(this.SelectedContentItemIndex));
                // DisplayName is raised too because the default name includes the selected item's
                // label.
                this.RaisePropertyChanged(nameof(this.DisplayName));
            }
        }

        private ISelectableValue SelectedContentItem { get; set; }

        /// <summary>
        /// For example, item "1. Sort - Totals" gives "Transform Content - 1. Sort - Totals"
        /// followed by the container suffix. A null selection leaves that segment empty.
        /// </summary>
        protected override string DefaultDisplayName => "Transform Content - " + this.SelectedContentItem?.DisplayName + this.GetContainerSuffix();

        public override ColumnType ColumnType => ColumnType.TransformContent;

        private string GetContainerSuffix() => GetContainerSuffix(this.SelectedContainerId);

        public override ValidationResult Validate()
        {
            // The missing-content error is checked first, so it is reported before any failure
            // from the base checks.
            if (this.SelectedContentItem == null)
            {
                return ValidationResult.Failed("Please select a supported transform content item.", ErrorType.Content);
            }

            return base.Validate();
        }

        public override TransformContentColumn GetDataModel()
        {
            var tc = new TransformContentColumn() { Name = this.Name };
            // With no selection, the stored id is the empty string.
            tc.TransformContentId = this.SelectedContentItem?.Value ?? string.Empty;

            // A container counts as specified only when its value is positive. A null selection or
            // 0 gives false and Container 0.
            tc.ContainerSpecified = this.SelectedContainerId?.Value > 0;
            tc.Container = this.SelectedContainerId?.Value ?? 0;

            return tc;
        }

        public override IColumnModel Clone() => new TransformContentColumnModel(this.GetDataModel(), this.Context);
    }
}
