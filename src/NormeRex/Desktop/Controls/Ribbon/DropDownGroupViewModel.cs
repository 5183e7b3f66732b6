/*
 * Holds a group of action buttons to show together inside a drop-down.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace NormeRex.Desktop.Controls.Ribbon
{
    public class DropDownGroupViewModel : ViewModelBase
    {
        private IReadOnlyList<ActionRibbonButtonViewModel> mItems;

        /// <summary>
        /// The list is set only here, since the setter is private; a null argument is stored as
        /// given.
        /// </summary>
        public DropDownGroupViewModel(IReadOnlyList<ActionRibbonButtonViewModel> items) =>
            Items = items;

        public IReadOnlyList<ActionRibbonButtonViewModel> Items
        {
            get => mItems;
            private set
            {
                mItems = value;
                RaisePropertyChanged();
            }
        }
    }
}
