/*
 * Holds an editable Value for an authorisation operation that comes from one of two model types,
 * the security data model or the plug-in contracts. Each constructor sets only one of the two
 * source fields. Value starts as the source's value, CommitChanges copies it to that source, and
 * ResetChanges reads it back.
 */
using App.Archiving;
using GalaSoft.MvvmLight;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.UserManagement.ViewModels
{
    public class OperationViewModel : ViewModelBase, IOperation
    {
        private readonly AuthorisationOperation _authorisationOperation;
        // The operation of a group of the plug-in contracts (the older group window's groups), when made from one
        private readonly NormeRex.PlugIns.Interfaces.Security.AuthorisationOperation _groupOperation;

        private readonly string _id;
        private readonly string _name;
        private readonly string _description;
        private bool _value;

        public OperationViewModel(AuthorisationOperation authorisationOperation)
        {
            _authorisationOperation = authorisationOperation;
            _id = authorisationOperation.Id;
            _name = authorisationOperation.Name;
            _description = authorisationOperation.Description;
            // Setting the property raises PropertyChanged only when the source value is true,
            // because _value starts false.
            Value = authorisationOperation.Value;
        }

        public OperationViewModel(NormeRex.PlugIns.Interfaces.Security.AuthorisationOperation authorisationOperation)
        {
            _groupOperation = authorisationOperation;
            _id = authorisationOperation.Id;
            _name = authorisationOperation.Name;
            _description = authorisationOperation.Description;
            Value = authorisationOperation.Value;
        }

        public string Id => _id;

        public string Name => _name;

        public string Description => _description;

        public bool Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        public void CommitChanges()
        {
            // The plug-in source is checked first. An instance made with the data-model
            // constructor has it null and falls through to _authorisationOperation.
            if (_groupOperation != null)
            {
                _groupOperation.Value = Value;
                return;
            }
            _authorisationOperation.Value = Value;
        }

        public void ResetChanges()
        {
            // Reloading from the source discards any uncommitted UI edit, and the setter raises
            // PropertyChanged only if the value actually changes.
            Value = _groupOperation != null ? _groupOperation.Value : _authorisationOperation.Value;
        }
    }
}
