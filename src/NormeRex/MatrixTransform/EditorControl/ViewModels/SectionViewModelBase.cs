/*
 * Base for editor sections that can be hidden and selected; selecting or deselecting a section
 * calls the Activate or Deactivate hook that subclasses override, while services and disposal come
 * from the sourced base class.
 */
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal abstract class SectionViewModelBase : SourcedViewModelBase, ICanBeHidden
    {
        private bool _isHidden;
        private bool _isSectionSelected;

        public abstract void InitializeUncommonSettings();

        protected SectionViewModelBase(IDependencyContainer container)
            : base(container)
        {
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                // The change notification is raised on every assignment, even when the value has
                // not changed.
                _isHidden = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSectionSelected
        {
            get { return _isSectionSelected; }
            set
            {
                // Set stores the value and notifies only on a real change, but the hook below runs
                // on every assignment, so assigning true twice calls Activate twice.
                var oldValue = Set(ref _isSectionSelected, value);
                ChangeSectionActiveState(value);
            }
        }

        private void ChangeSectionActiveState(bool value)
        {
            switch (value)
            {
                case true:
                    Activate();
                    break;

                default:
                    Deactivate();
                    break;
            }
        }

        protected virtual void Activate()
        {
        }

        protected virtual void Deactivate()
        {
        }
    }
}
