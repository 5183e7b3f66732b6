/*
 * Tracks which table and which item in it are selected for an expression-table configuration, and
 * refreshes the view when they change. SetIndexes stores both indexes, then refreshes bindings,
 * configuration-manager visibility and Title in that order.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    using NormeRex.PlugIns;

    internal abstract class ExpressionsTableConfigurationViewModelBase : ConfigurationViewModelBase
    {
        public abstract string TableName { get; }

        protected ExpressionsTableConfigurationViewModelBase(IDependencyContainer container) : base(container)
        {
            // -1 stands for no selection and matches the defaults of SetIndexes.
            SelectedTableIndex = -1;
            SelectedTableItemIndex = -1;
        }
        public override int SelectedTableIndex { get; set; }
        public int SelectedTableItemIndex { get; private set; }

        public string NodeName { get; set; }
        protected bool IsNonSelectedBinding { get; set; }

        protected override string FormatSpecifiedTitle()
        {
            return $@"{_specifiedTitle} {TableName} {NodeName}";
        }

        internal void SetIndexes(int tableIndex = -1, int tableItemIndex = -1)
        {
            SelectedTableIndex = tableIndex;
            SelectedTableItemIndex = tableItemIndex;
            UpdateBindings();
            // When IsNonSelectedBinding is set, visibility is updated with -1 rather than the
            // stored index; SetIndexes(2, 0) still passes -1.
            if (IsNonSelectedBinding)
            {
                UpdateConfigurationManagerVisibility(-1);
            }
            else
            {
                UpdateConfigurationManagerVisibility(SelectedTableIndex);
            }
            // Raised last, so Title is read after the indexes and bindings are updated.
            RaisePropertyChanged(() => Title);
        }
    }
}
