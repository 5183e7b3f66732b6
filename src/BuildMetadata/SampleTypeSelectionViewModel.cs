/*
 * Holds an editable list of sample types made from copies of the items passed in, and lets the
 * user add new ones through AddSampleTypeCommand or drop one by raising its SampleTypeRemoving
 * event. Every stored item has its SampleTypeRemoving event routed to one handler, which refuses
 * to remove the last item. After an add or a handler-driven removal, the static
 * CheckableSampleTypeViewModel.UpdateMode is told whether more than one item remains, and the
 * affected items are asked to raise their mode update. Whether new items allow sample selection
 * comes from the resolved security client.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace BuildMetadata
{
    internal class SampleTypeSelectionViewModel : ViewModelBase
    {
        #region Constructors

        public SampleTypeSelectionViewModel(IDependencyContainer container, IEnumerable<CheckableSampleTypeViewModel> sampleTypes)
        {
            // Checked before anything is resolved from the container.
            if (container == null)
                throw new ArgumentNullException("container");

            _container = container;
            _enhancedSecurity = Container.Resolve<ISecurityManagerClient>();
            // The list stores the result of Copy rather than the caller's instance, and the
            // handler is attached to that stored item.
            foreach (var type in sampleTypes)
            {
                var copy = CheckableSampleTypeViewModel.Copy(type);
                copy.SampleTypeRemoving += SampleTypeRemoving;
                _sampleTypes.Add(copy);
            }

            // The second argument is true only with two or more items, so a single starting item
            // gets false.
            CheckableSampleTypeViewModel.UpdateMode(true, _sampleTypes.Count > 1);
            _AddSampleTypeCommand = new RelayCommand(AddSampleType, false);
        }

        #endregion Constructors

        #region Public Properties

        public bool CanSelectSamples
        {
            get { return EnhancedSecurity.CanPerformOperation(Operations.SelectSampleTypes, false, false); }
        }

        public IEnumerable<CheckableSampleTypeViewModel> SampleTypes
        {
            get { return _sampleTypes; }
        }

        /// <summary>
        /// True only while at least two items exist; RemoveSampleType raises a change for it after
        /// each removal.
        /// </summary>
        public bool CanRemoveSampleType
        {
            get { return _sampleTypes.Count > 1; }
        }

        public RelayCommand AddSampleTypeCommand
        {
            get
            {
                return _AddSampleTypeCommand;
            }
        }
        #endregion Public Properties

        #region Private Properties

        private IDependencyContainer Container
        {
            get
            {
                return _container;
            }
        }

        private ISecurityManagerClient EnhancedSecurity
        {
            get
            {
                return _enhancedSecurity;
            }
        }

        #endregion Private Properties

        #region Private Fields

        private readonly IDependencyContainer _container;
        private readonly ISecurityManagerClient _enhancedSecurity;
        private readonly RelayCommand _AddSampleTypeCommand;
        private readonly ObservableCollection<CheckableSampleTypeViewModel> _sampleTypes = new ObservableCollection<CheckableSampleTypeViewModel>();

        #endregion Private Fields

        #region Destructor

        /// <summary>
        /// Detaches the handler from every item still in the list when the object is finalized.
        /// </summary>
        ~SampleTypeSelectionViewModel()
        {
            foreach (var type in _sampleTypes)
                type.SampleTypeRemoving -= SampleTypeRemoving;
        }
        #endregion Destructor

        #region Public Methods
        /// <summary>
        /// Does nothing for an item that is not in the list. This path does not check how many
        /// items remain.
        /// </summary>
        public void RemoveSampleType(CheckableSampleTypeViewModel type)
        {
            if (_sampleTypes.Contains(type))
            {
                var removed = _sampleTypes.Remove(type);
                RaisePropertyChanged(() => SampleTypes);
                RaisePropertyChanged(() => CanRemoveSampleType);
            }
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Ignores senders that are not this item type, items not in the list, and a list of fewer
        /// than two, so the last item can't be removed this way.
        /// </summary>
        private void SampleTypeRemoving(object sender, EventArgs e)
        {
            var viewModel = sender as CheckableSampleTypeViewModel;
            if (viewModel == null)
                return;

            if (!_sampleTypes.Contains(viewModel))
                return;

            if (_sampleTypes.Count < 2)
                return;

            // The handler is detached before the item leaves the list, so the removed item no
            // longer reaches this view model.
            viewModel.SampleTypeRemoving -= SampleTypeRemoving;
            var removed = _sampleTypes.Remove(viewModel);
            CheckableSampleTypeViewModel.UpdateMode(true, _sampleTypes.Count > 1);

            // With two items and one removed, the count drops to 1, UpdateMode gets false, and
            // only the survivor at index 0 raises its update.
            if (_sampleTypes.Count < 2)
                _sampleTypes[0].RaiseUpdateMode();
        }

        #region Command Handlers

        private void AddSampleType()
        {
            // New id is the highest existing id plus one: ids 1 and 4 give 5. An empty list falls
            // back to 2, giving 3.
            var maxId = _sampleTypes.Select(p => p.SampleType.Id).DefaultIfEmpty(2).Max() + 1;
            var type = new SampleType
            {
                Id = maxId,
                Colour = Colors.Lime.ToString(),
                Name = string.Format("SampleType{0}", maxId),
                InherentType = InherentType.Unknown,
                InherentTypeSpecified = true
            };
            var viewModel = CheckableSampleTypeViewModel.Create(Container, type,
                                                                true, CanSelectSamples, true);
            viewModel.SampleTypeRemoving += SampleTypeRemoving;
            _sampleTypes.Add(viewModel);
            CheckableSampleTypeViewModel.UpdateMode(true, _sampleTypes.Count > 1);

            // After an add that leaves more than one item, every item raises its update, including
            // those that existed before the add.
            if (_sampleTypes.Count > 1)
                foreach (var st in _sampleTypes)
                    st.RaiseUpdateMode();
        }

        #endregion Command Handlers
        #endregion Private Methods
    }
}
