/*
 * Holds the state of one entered account name and checks it against the machine's accounts.
 * Setting Name resets the validation flags, and ValidateCommand runs the checks. The name must
 * resolve through WinUsers, or else through Accounts, before any ValidationRule handler is
 * consulted. The outcome is published through IsValid, ErrorMessage and the ValidationChanged
 * event. Load seeds the fields directly, without raising change notifications.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Security.Common;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace SecuritySetup
{
	#region AccountNameViewModel class

	internal class AccountNameViewModel
		: ViewModelBase
	{
		#region Fields

		private readonly IWindowsAccounts accounts;
		private readonly IWinUsers winUsers;

		private string name;
		private bool isValidated;
		private bool isValid;
		private bool isValidatable;
		private string errorMessage;
		private readonly RelayCommand validateCommand;

		#endregion

		#region Constructors

		public AccountNameViewModel(IWindowsAccounts accounts, IWinUsers winUsers)
		{
			if (accounts == null)
				throw new ArgumentNullException(nameof(accounts));
			this.accounts = accounts;
			this.winUsers = winUsers ?? throw new ArgumentNullException(nameof(winUsers));
			validateCommand = new RelayCommand(OnValidateCommand);
		}

		private IWindowsAccounts Accounts => accounts;

		private IWinUsers WinUsers => winUsers;

		#endregion

		#region Properties


		/// <summary>
		/// Any real change clears IsValid and IsValidated and enables validation, so the name must
		/// be validated again.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (string.Equals(name, value))
					return;
				name = value;
				RaisePropertyChanged(nameof(Name));
				SetValidationState();
			}
		}

		public bool IsValidated
		{
			get { return isValidated; }
			// No equality check here, so every assignment raises ValidationChanged, even when the
			// value is unchanged.
			private set
			{
				isValidated = value;
				RaisePropertyChanged(nameof(IsValidated));
				RaisePropertyChanged(nameof(IsInvalid));
				OnValidating();
			}
		}

		public bool IsValid
		{
			get { return isValid; }
			private set
			{
				isValid = value;
				RaisePropertyChanged(nameof(IsValid));
				RaisePropertyChanged(nameof(IsInvalid));
			}
		}

		public bool IsInvalid => !IsValid;

		public bool IsValidatable
		{
			get { return isValidatable; }
			private set
			{
				if (isValidatable == value)
					return;
				isValidatable = value;
				RaisePropertyChanged(nameof(IsValidatable));
			}
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
			private set
			{
				if (string.Equals(errorMessage, value))
					return;
				errorMessage = value;
				RaisePropertyChanged(nameof(ErrorMessage));
			}
		}

		public RelayCommand ValidateCommand => validateCommand;

		#endregion

		#region Events

		public event SenderAction ValidationChanged;

		public event TryValidateHandler ValidationRule;

		#endregion

		#region Methods

		/// <summary>
		/// Writes the backing fields directly, so bound views get no notification. Example:
		/// Load("x", true) where Str.E("x") is false leaves the local true, so isValidatable
		/// becomes false and isValidated and isValid become true.
		/// </summary>
		public void Load(string name, bool isValidatable)
		{
			this.name = name;
			isValidatable = isValidatable && !Str.E(name);
			this.isValidatable = !isValidatable;
			isValidated = isValidatable;
			isValid = isValidatable;
		}

		private void OnValidateCommand()
		{
			// The ValidationRule handlers run only after the name resolves. ErrorMessage is
			// assigned before IsValidated, so ValidationChanged handlers already see the final
			// message.
			string errorMessage = null;
			if (ValidateName(out errorMessage))
				IsValid = OnValidateCustom(out errorMessage);
			else
				IsValid = false;
			ErrorMessage = errorMessage;
			IsValidated = true;
		}

		private bool ValidateName(out string errorMessage)
		{
			#region Name's existence

			var trimmedName = GetAccountName();
			if (Str.E(trimmedName))
			{
				errorMessage = "Enter a valid account name.";
				return false;
			}

			// The WinUsers lookup is tried first. Accounts.FindIdentity is asked only when it
			// returns null, and a missing identity becomes an empty sid, which fails the Str.E
			// check below.
			var sid = WinUsers.GetUserSid(trimmedName);
			if (sid == null)
			{
				var account = Accounts.FindIdentity(trimmedName, null);
				sid = account == null ? string.Empty : account.Id;
			}
			if (Str.E(sid))
			{
				errorMessage = "The specified account was not found.";
				return false;
			}

			errorMessage = null;
			return true;

			#endregion
		}

		public string GetAccountName()
		{
			var dn = Name;
			// Passes the raw Name to UserIdentity with "." as its second argument and returns that
			// identity's IdentityName. When Str.E(Name) is true, it returns an empty string
			// instead.
			return Str.E(dn) ? "" : new UserIdentity(Name, ".").IdentityName;
		}

		private void OnValidating()
		{
			var eh = ValidationChanged;
			if (eh == null)
				return;
			eh(this);
		}

		private bool OnValidateCustom(out string errorMessage)
		{
			errorMessage = null;
			var eh = ValidationRule;
			// With no handler attached, the name counts as valid and errorMessage stays null.
			return eh == null || eh(this, out errorMessage);
		}

		private void SetValidationState()
		{
			IsValidatable = true;
			IsValid = false;
			IsValidated = false;
		}

		#endregion
	}

	#endregion
}
