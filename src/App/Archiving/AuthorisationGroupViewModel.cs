namespace App.Archiving
{
    using GalaSoft.MvvmLight;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///   Provides the view model for a user group.
    /// </summary>
    internal class AuthorisationGroupViewModel : ViewModelBase
    {
        /// <summary>
        ///   The underlying group management service.
        /// </summary>
        private readonly IAuthorisation groupManagement;

        /// <summary>
        ///   The underlying user group entity.
        /// </summary>
        private readonly AuthorisationGroup authorisationGroup;

        /// <summary>
        ///   The underlying group name.
        /// </summary>
        private string name;

        /// <summary>
        ///   The underlying group description.
        /// </summary>
        private string description;

        /// <summary>
        ///   Flag indicating whether there are protocols and results signature definitions available on the server.
        /// </summary>
        private readonly bool hasSignaturesConfiguration;

        /// <summary>
        ///   The underlying list of authorisation definitions.
        /// </summary>
        private readonly List<AuthorisationViewModel> authorisationDefinitions;

        /// <summary>
        ///   The underlying list of protocol signature definitions available on the server.
        /// </summary>
        private readonly List<SigningRightsViewModel> protocolSignatureDefinitions;

        /// <summary>
        ///   The underlying list of results signature definitions available on the server.
        /// </summary>
        private readonly List<SigningRightsViewModel> resultsSignatureDefinitions;

        /// <summary>
        ///   Initialises a new instance of the <see cref="AuthorisationGroupViewModel" /> class.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">
        ///   One of the required arguments is <b>null</b>.
        /// </exception>
        public AuthorisationGroupViewModel(AuthorisationGroup authorisationGroup, IAuthorisation groupManagement) {
            if (groupManagement == null) {
                throw new ArgumentNullException(nameof(groupManagement));
            }

            this.groupManagement = groupManagement;
            // The service is checked first, so when both arguments are null the exception names
            // groupManagement.
            this.authorisationGroup = authorisationGroup ?? throw new ArgumentNullException(nameof(authorisationGroup));
            Name = authorisationGroup.Name;
            Description = authorisationGroup.Description;
            // Definitions are wrapped once here; RevertChanges and ApplyChanges work on these same
            // wrappers, not on fresh ones.
            authorisationDefinitions = new List<AuthorisationViewModel>(authorisationGroup.Definitions.Select(definition => new AuthorisationViewModel(definition)));
            ElectronicSignatureDefinitions signatureDefinitions = groupManagement.GetElectronicSignaturesDefinitions();

            // Without signature definitions both signature lists stay null and
            // HasSignaturesConfiguration stays false, so every use of those lists must allow for
            // null.
            if (signatureDefinitions == null) {
                // Avoids an unnecessary NullReference issue on the server and prevents the crash.
                return;
            }

            protocolSignatureDefinitions = new List<SigningRightsViewModel> { new SigningRightsViewModel(authorisationGroup, true, signatureDefinitions) };
            resultsSignatureDefinitions = new List<SigningRightsViewModel> { new SigningRightsViewModel(authorisationGroup, false, signatureDefinitions) };
            hasSignaturesConfiguration = true;
        }

        /// <summary>
        ///   Resets all changes.
        /// </summary>
        public void RevertChanges() {
            // Restores from the entity, so it only undoes edits made since the last ApplyChanges,
            // not since the group was loaded.
            Name = authorisationGroup.Name;
            Description = authorisationGroup.Description;
            authorisationDefinitions?.ForEach(definition => definition.Reset());
            protocolSignatureDefinitions?.ForEach(signingRights => signingRights.Reset());
            resultsSignatureDefinitions?.ForEach(signingRights => signingRights.Reset());
        }

        /// <summary>
        ///   Gets the underlying group management service.
        /// </summary>
        /// <value>
        ///   The underlying group management service.
        /// </value>
        private IAuthorisation GroupManagement {
            get {
                return groupManagement;
            }
        }

        /// <summary>
        ///   Gets the group's id.
        /// </summary>
        /// <value>
        ///   The group's id.
        /// </value>
        public string Id {
            get {
                return authorisationGroup.Id;
            }
        }

        /// <summary>
        ///   Gets or sets the group's name.
        /// </summary>
        /// <value>
        ///   The group's name.
        /// </value>
        public string Name {
            get {
                return name;
            }

            set {
                // Equal values raise no change notification, so bindings are not refreshed for a
                // no-op assignment.
                if (StringEqualityChecker.AreEqual(name, value)) {
                    return;
                }

                name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        ///   Gets or sets the group's description.
        /// </summary>
        /// <value>
        ///   The group's description.
        /// </value>
        public string Description {
            get {
                return description;
            }

            set {
                if (StringEqualityChecker.AreEqual(description, value)) {
                    return;
                }

                description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        ///   Gets a value indicating whether signature definitions are available on the server.
        /// </summary>
        /// <value>
        ///   A value indicating whether signature definitions are available on the server.
        /// </value>
        public bool HasSignaturesConfiguration {
            get {
                return hasSignaturesConfiguration;
            }
        }

        /// <summary>
        ///   Gets the authorisation definitions.
        /// </summary>
        /// <value>
        ///   The authorisation definitions.
        /// </value>
        public IEnumerable<IOperationGroup> AuthorizationDefinitions {
            get {
                return authorisationDefinitions;
            }
        }

        /// <summary>
        ///   Gets the protocol signature definitions available on the server.
        /// </summary>
        /// <value>
        ///   The protocol signature definitions available on the server.
        /// </value>
        public IEnumerable<IOperationGroup> ProtocolSignatureDefinitions {
            get {
                return protocolSignatureDefinitions;
            }
        }

        /// <summary>
        ///   Gets the results signature definitions available on the server.
        /// </summary>
        /// <value>
        ///   The results signature definitions available on the server.
        /// </value>
        public IEnumerable<IOperationGroup> ResultsSignatureDefinitions {
            get {
                return resultsSignatureDefinitions;
            }
        }

        /// <summary>
        ///   Returns the user group entity.
        /// </summary>
        /// <returns>
        ///   The user group entity.
        /// </returns>
        public AuthorisationGroup ToAuthorisationGroup() {
            // Calling this always writes the pending view model state into the entity first, so
            // the returned entity is never stale.
            ApplyChanges();
            return authorisationGroup;
        }

        /// <summary>
        ///   Updates the user group with the view model properties.
        /// </summary>
        public void ApplyChanges() {
            authorisationGroup.Name = Name;
            authorisationGroup.Description = Description;
            // Order matters for no field here, but each wrapper writes its own values into the
            // shared entity, so these must run after the entity exists and before it is handed to
            // the service.
            authorisationDefinitions?.ForEach(definition => definition.Execute());
            protocolSignatureDefinitions?.ForEach(signingRights => signingRights.Execute());
            resultsSignatureDefinitions?.ForEach(signingRights => signingRights.Execute());
        }

        /// <summary>
        ///   Validates the group properties for correctness.
        /// </summary>
        /// <returns>
        ///   The name validation result, or <b>null</b> if valid.
        /// </returns>
        public string Validate() {
            // Only null or empty is rejected; a name of spaces passes this check.
            if (string.IsNullOrEmpty(Name)) {
                return "Group name must not be empty";
            }

            // A group may keep its own name: a title only clashes when its name matches and its id
            // differs, so renaming a group to its current name passes.
            if (GroupManagement.GetAvailableAuthorisationGroups()
                .Any(title => StringEqualityChecker.AreEqual(title.Name, Name) && StringComparer2.AreDifferent(title.Id, Id))) {
                return "Authorisation group with the same name already exists";
            }

            // Checked after the duplicate test, so a name that is both a duplicate and "None"
            // reports the duplicate message.
            if (StringEqualityChecker.AreEqual(Name, "None")) {
                return "The given authorisation group name is reserved and can not be applied";
            }

            return null;
        }
    }
}
