/*
 * Wraps one authorisation definition for display. Its id and name are copied once from the model
 * in the constructor and cannot change afterwards, and each of its operations gets its own
 * OperationViewModel. Commit and reset requests are passed on to every operation view model in
 * list order.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.PlugIns.Interfaces.Security;

namespace NormeRex.Security.UserManagement.ViewModels
{
    public class DefinitionViewModel : ViewModelBase
    {
        private string id;
        private string name;
        private readonly List<OperationViewModel> operations = new List<OperationViewModel>();
        private AuthorisationDefinition dataModel;

        public DefinitionViewModel(AuthorisationDefinition authorisationDefinition)
        {
            dataModel = authorisationDefinition;
            Id = authorisationDefinition.Id;
            Name = authorisationDefinition.Name;
            // Operations are wrapped once here and the list is never rebuilt, so later changes to
            // the model's operation list do not show up in this view model.
            operations.AddRange(authorisationDefinition.Operations.Select(o => new OperationViewModel(o)));
        }

        public string Id { get { return id; } private set { id = value; } }

        public string Name { get { return name; } private set { name = value; } }

        public IEnumerable<OperationViewModel> Operations { get { return operations; } }

        public void CommitChanges()
        {
            operations.ForEach(o => o.CommitChanges());
        }

        public void ResetChanges()
        {
            operations.ForEach(o => o.ResetChanges());
        }
    }
}
