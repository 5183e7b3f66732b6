/*
 * Holds the editable state of one sample: whether it is fixed, its type, its group and its
 * replicate count. Each public setter raises PropertyChanged every time, even when the value is
 * unchanged. This Group is stored separately from SampleTypeViewModel.Group, and nothing here
 * copies one into the other.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;
using System;
using System.Linq.Expressions;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    class SampleViewModel : ViewModelBase
    {
        SampleTypeViewModel _selectedSampleTypeViewModel;
        bool isFixed;
        SampleTypeViewModel type;
        int replicates;
        int group;

        public bool IsFixed
        {
            get => isFixed;
            set
            {
                isFixed = value;
                RaisePropertyChanged(() => IsFixed);
            }
        }

        public SampleTypeViewModel Type
        {
            get => type;
            set
            {
                type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        public int Group
        {
            get => group;
            set
            {
                group = value;
                RaisePropertyChanged(() => Group);
            }
        }

        public int Replicates
        {
            get => replicates;
            set
            {
                replicates = value;
                RaisePropertyChanged(() => Replicates);
            }
        }

        public SampleTypeViewModel SelectedSampleTypeViewModel
        {
            get => _selectedSampleTypeViewModel;
            private set
            {
                // Assigning the same instance again returns early, so no notification is raised.
                if (_selectedSampleTypeViewModel == value) return;

                _selectedSampleTypeViewModel = value;
                RaisePropertyChanged(() => SelectedSampleTypeViewModel);
            }
        }
    }
}
