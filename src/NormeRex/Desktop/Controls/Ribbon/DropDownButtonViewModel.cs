/*
 * Base for ribbon buttons that open a list of child buttons. Subclasses supply the list through
 * Items, and the view opens or closes it through IsDropDownOpen.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace NormeRex.Desktop.Controls.Ribbon
{
    public abstract class DropDownButtonViewModel : RibbonButtonViewModelBase
    {
        private IReadOnlyList<RibbonButtonViewModelBase> mItems;
        private bool mIsDropDownOpen;

        protected DropDownButtonViewModel()
        {
        }

        public IReadOnlyList<RibbonButtonViewModelBase> Items
        {
            get => mItems;
            protected set
            {
                mItems = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDropDownOpen
        {
            get => mIsDropDownOpen;
            // The setter is public so a two-way binding from the view can write it; every write
            // notifies, even of an unchanged value.
            set
            {
                mIsDropDownOpen = value;
                RaisePropertyChanged();
            }
        }
    }
}
