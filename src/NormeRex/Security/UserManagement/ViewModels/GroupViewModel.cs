/*
 * Holds an editable copy of one authorisation group's name and description, plus view models for
 * its definitions, so a dialog can change them without touching the group model. CommitChanges
 * writes the copies into the model and passes the call on to each definition, while ResetChanges
 * copies the model's values back. GetDataModel commits before returning the model, so callers
 * always receive the current edits.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.PlugIns.Interfaces.Security;

namespace NormeRex.Security.UserManagement.ViewModels
{
    public class GroupViewModel : ViewModelBase
    {
        private readonly AuthorisationGroup dataModel;
        private string name;
        private string description;
        private readonly List<DefinitionViewModel> definitions = new List<DefinitionViewModel>();

        public GroupViewModel(AuthorisationGroup authorisationGroup)
        {
            dataModel = authorisationGroup;
            Name = authorisationGroup.Name;
            Description = authorisationGroup.Description;
            definitions.AddRange(authorisationGroup.Definitions.Select(d => new DefinitionViewModel(d)));
        }

        /// <summary>
        /// Read from the model on every access and has no setter, so it cannot be edited.
        /// </summary>
        public string Id { get { return dataModel.Id; } }

        public string Name
        {
            get { return name; }
            set
            {
                // Setting an equal value raises no notification, so ResetChanges only notifies for
                // fields that actually differ.
                if (name == value)
                    return;

                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description == value)
                    return;

                description = value;
                RaisePropertyChanged("Description");
            }
        }

        public IEnumerable<DefinitionViewModel> Definitions { get { return definitions; } }

        public AuthorisationGroup GetDataModel()
        {
            // Because of this commit, edits are always in the model when it is returned. Callers
            // that already committed, as the window view model does, simply write the same values
            // a second time.
            CommitChanges();
            return dataModel;
        }

        public void CommitChanges()
        {
            dataModel.Name = Name;
            dataModel.Description = Description;
            definitions.ForEach(d => d.CommitChanges());
        }

        public void ResetChanges()
        {
            Name = dataModel.Name;
            Description = dataModel.Description;
            definitions.ForEach(d => d.ResetChanges());
        }
    }
}
