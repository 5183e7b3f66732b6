/*
 * Lets the user choose whether autologin is enabled and which authorisation group it uses. The
 * choices are read from Configuration.Autologin and Configuration.Extended and are written back to
 * Configuration.Autologin on Next.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Models;

namespace SecuritySetup
{
	internal class AutologinStep
		: ConfigurationStepViewModelBase
	{
		private bool useAnonymousAccount;
		private readonly ObservableCollection<AuthorisationGroupTitle> authorisationGroups;
		private AuthorisationGroupTitle selectedAuthorisationGroup;

		public AutologinStep(IDependencyContainer container)
			: base(container)
		{
			var authorisationGroupId = Configuration.Autologin.AuthorizationGroup;
			// A missing Enabled value defaults to true.
			UseAnonymousAccount = Configuration.Autologin.Enabled ?? true;
			authorisationGroups = new ObservableCollection<AuthorisationGroupTitle>(GetAuthorisationGroups());
			var item = authorisationGroups.FirstOrDefault(group => string.Equals(group.Id, authorisationGroupId));
			// If the saved group id is not listed, index 0 is selected, which is the "None" entry
			// that GetAuthorisationGroups always yields first.
			SelectedAuthorisationGroupIndex = (item != null) ? authorisationGroups.IndexOf(item) : 0;
			IsNextButtonAvailable = true;
			IsBackButtonAvailable = true;
		}

		public bool UseAnonymousAccount
		{
			get { return useAnonymousAccount; }
			set
			{
				if (useAnonymousAccount == value)
					return;
				useAnonymousAccount = value;
				RaisePropertyChanged(() => UseAnonymousAccount);
			}
		}

		public IEnumerable<AuthorisationGroupTitle> AuthorisationGroups => authorisationGroups;

		public AuthorisationGroupTitle SelectedAuthorisationGroup
		{
			get { return selectedAuthorisationGroup; }
			// Compares by reference, and also notifies the index property, whose value is derived
			// from this selection.
			private set
			{
				if (ReferenceEquals(selectedAuthorisationGroup, value))
					return;
				selectedAuthorisationGroup = value;
				RaisePropertyChanged(() => SelectedAuthorisationGroup);
				RaisePropertyChanged(() => SelectedAuthorisationGroupIndex);
			}
		}

		public int SelectedAuthorisationGroupIndex
		{ 
			get { return authorisationGroups.IndexOf(SelectedAuthorisationGroup); }
			set
			{
				// Out-of-range indexes, including -1, are ignored, so the selection never becomes
				// null through this setter.
				if (value <= -1 || value >= authorisationGroups.Count)
					return;
				SelectedAuthorisationGroup = authorisationGroups[value];
			}
		}

		private IEnumerable<AuthorisationGroupTitle> GetAuthorisationGroups()
		{
			yield return new AuthorisationGroupTitle("None", "None", "User cannot perform any restricted operation");
			var authorisationGroups = Configuration.Extended.AuthorisationGroups;
			// Groups are listed in configuration order after "None", and the group with Id
			// "Review" is left out.
			foreach (var group in authorisationGroups.Group)
			{
				if (group.Id == "Review")
					continue;
				yield return new AuthorisationGroupTitle(group.Id, group.Name, group.Description);
			}
		}


		protected override void DoMoveNext()
		{
			Configuration.Autologin.Enabled = UseAnonymousAccount;
			Configuration.Autologin.AuthorizationGroup = SelectedAuthorisationGroup.Id;
			// The choices are stored only on moving forward, then the wizard moves to
			// ImportFolderStep.
			RaiseNavigatingTo(new ImportFolderStep(Container));
		}
	}
}
