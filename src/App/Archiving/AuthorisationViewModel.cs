/*
 * Presents an authorisation definition as an editable group of operations, with one
 * OperationViewModel per definition operation whose Value the UI edits. Execute writes each edited
 * value back to its source operation through CommitChanges, and Reset reloads each value from its
 * source through ResetChanges.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Security.Data.Models;
using NormeRex.Security.UserManagement.ViewModels;

namespace App.Archiving
{
    internal class AuthorisationViewModel : ViewModelBase, IOperationGroup
    {
        private readonly string _id;
        private readonly string _name;
        private readonly List<OperationViewModel> _operations = new List<OperationViewModel>();

        private AuthorisationDefinition _authorisationDefinition;

        public AuthorisationViewModel(AuthorisationDefinition definition)
        {
            _authorisationDefinition = definition;
            _id = definition.Id;
            _name = definition.Name;
            // AddRange runs the Select once, so the list is a snapshot of the definition's
            // operations at construction time.
            _operations.AddRange(definition.Operations.Select(c => new OperationViewModel(c)));
        }

        public string Id => _id;

        public string Name => _name;

        public IEnumerable<IOperation> Operations => _operations;

        public void Execute()
        {
            _operations.ForEach(c => c.CommitChanges());
        }

        public void Reset()
        {
            _operations.ForEach(c => c.ResetChanges());
        }
    }
}
