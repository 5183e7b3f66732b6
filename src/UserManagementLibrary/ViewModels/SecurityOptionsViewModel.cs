using GalaSoft.MvvmLight;
using NormeRex.PlugIns.Interfaces.Security;
using SecurityManagementLibrary;

namespace UserManagementLibrary.ViewModels
{
	/// <summary>
	/// The security options edited in the options window; <see cref="Export"/> gives the options to save.
	/// The password options are editable only where the passwords are managed here.
	/// </summary>
	internal class SecurityOptionsViewModel : ViewModelBase
	{
		public SecurityOptionsViewModel(ISecurityOptions options, bool isPasswordManagementAvailable)
		{
			IsPasswordManagementAvailable = isPasswordManagementAvailable;
			FailedLoginAttemptsCount = options.FailedLoginAttemptsCount;
			PasswordAging = options.PasswordAging;
			PasswordHistoryCount = options.PasswordHistoryCount;
			PasswordMinLength = options.PasswordMinLength;
			SessionDuration = options.SessionDuration;
			EncryptPassword = options.EncryptPassword;
			EncryptionKey = options.EncryptionKey;
		}

		public bool IsPasswordManagementAvailable { get; private set; }

		int _failedLoginAttemptsCount;
		public int FailedLoginAttemptsCount
		{
			get { return _failedLoginAttemptsCount; }
			set { Set(ref _failedLoginAttemptsCount, value); }
		}

		int _passwordAging;
		public int PasswordAging
		{
			get { return _passwordAging; }
			set { Set(ref _passwordAging, value); }
		}

		int _passwordHistoryCount;
		public int PasswordHistoryCount
		{
			get { return _passwordHistoryCount; }
			set { Set(ref _passwordHistoryCount, value); }
		}

		int _passwordMinLength;
		public int PasswordMinLength
		{
			get { return _passwordMinLength; }
			set { Set(ref _passwordMinLength, value); }
		}

		int _sessionDuration;
		public int SessionDuration
		{
			get { return _sessionDuration; }
			set { Set(ref _sessionDuration, value); }
		}

		bool _encryptPassword;
		public bool EncryptPassword
		{
			get { return _encryptPassword; }
			set { Set(ref _encryptPassword, value); }
		}

		string _encryptionKey;
		public string EncryptionKey
		{
			get { return _encryptionKey; }
			set { Set(ref _encryptionKey, value); }
		}

		public ISecurityOptions Export()
		{
			return new SecurityOptions(FailedLoginAttemptsCount, PasswordAging, PasswordHistoryCount, PasswordMinLength,
				SessionDuration, EncryptPassword, EncryptionKey);
		}
	}
}
