/*
 * Holds one editable metadata row: a name, the text read from its cell, and that cell's address.
 * The two validation rules require the name and value to be both set or both empty. For that
 * reason, each setter also raises the other property, so the dependent rule is raised as well. The
 * owning collection decides which column is highlighted through Select and Unselect. RemoveCommand
 * hands the row back to the owner via IMetaDataItemVisitor.Visit.
 */
using System.Linq.Expressions;
using BuildMetadata;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MetaDataItemViewModel : ValidationViewModel
    {
        /// <summary>
        /// This is the owner that performs removal; Remove skips the call when it is null.
        /// </summary>
        private readonly IMetaDataItemVisitor _collection;

        // name from metadata file; can be edited
        private string _name;
        // value of metadata
        private string _value;
        // reference cell from which metadata come (f.e.: C1)
        private string _selection;

        private bool _isNameSelected;
        private bool _isValueSelected;

        private int _selectedColumnIndex;

        private readonly RelayCommand _removeCommand;

        internal MetaDataItemViewModel(IMetaDataItemVisitor collection)
        {
            _collection = collection;

            _removeCommand = new RelayCommand(Remove);
            AddValidationRules();
        }

        private IMetaDataItemVisitor Collection => _collection;

        public string Name
        {
            get => _name;
            set
            {
                Set(ref _name, value);
                RaisePropertyChanged(() => Value);
                RaisePropertyChanged(nameof(CanRemove));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                Set(ref _value, value);
                RaisePropertyChanged(() => Name);
            }
        }

        public string Selection
        {
            get => _selection;
            set
            {
                Set(ref _selection, value);
                RaisePropertyChanged(nameof(CanRemove));
            }
        }

        public bool IsNameSelected
        {
            get => _isNameSelected;
            private set => Set(ref _isNameSelected, value);
        }

        public bool IsValueSelected
        {
            get => _isValueSelected;
            private set => Set(ref _isValueSelected, value);
        }

        /// <summary>
        /// A value of -1 clears both flags, 0 highlights the name, and any positive value
        /// highlights the value column.
        /// </summary>
        private int SelectedColumnIndex
        {
            get => _selectedColumnIndex;
            set
            {
                _selectedColumnIndex = value;
                IsNameSelected = value == 0;
                IsValueSelected = value > 0;
            }
        }

        /// <summary>
        /// A row counts as empty only when it has neither a name nor a cell address; Value is
        /// ignored here.
        /// </summary>
        public bool CanRemove => !IsEmpty();
        public RelayCommand RemoveCommand => _removeCommand;

        private void Remove()
        {
            // The command is created without a can-execute check, so the guard is applied here
            // instead.
            if (!CanRemove)
                return;

            Collection?.Visit(this);
        }

        private void AddValidationRules()
        {
            AddRule(() => Name, new ValidationRule(IsNameValid, () => "* Please provide a valid name for data."));
            AddRule(() => Value, new ValidationRule(IsValueValid, () => "* Please select a not empty cell."));
        }

        public void ForceValidation()
        {
            RaisePropertyChanged(() => Name);
            RaisePropertyChanged(() => Value);
        }

        public bool IsValid()
        {
            // GetCurrent uses this test to pick rows to export. It checks Selection, while the
            // validation rules check Value.
            return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Selection);
        }

        private bool IsEmpty()
        {
            return string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Selection);
        }

        public void Unselect()
        {
            SelectedColumnIndex = -1;
        }

        public void Select(int selectedColumnIndex)
        {
            SelectedColumnIndex = selectedColumnIndex;
        }

        private bool IsNameValid()
        {
            // Example: an empty Name with Value "12" is invalid, while an empty Name with an empty
            // Value is valid.
            if (string.IsNullOrEmpty(Name))
                return string.IsNullOrEmpty(Value);

            return true;
        }

        private bool IsValueValid()
        {
            // This mirrors IsNameValid: an empty Value is acceptable only when Name is also empty.
            if (string.IsNullOrEmpty(Value))
                return string.IsNullOrEmpty(Name);

            return true;
        }
    }
}
