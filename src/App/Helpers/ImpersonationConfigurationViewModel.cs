/*
 * Backs the folder impersonation settings dialog. It holds the target folder, whether
 * impersonation is used, and an embedded CredentialsViewModel, and it tests folder access through
 * IImpersonation. LoadSettings fills it from stored settings, and GetSettings reads them back from
 * the credentials model. Any change to the path, the impersonation flag or the credentials clears
 * IsValidated, so the view's test result resets. The test command fills ValidationImages with one
 * check or cancel image per checked aspect, or sets an error message when the test itself cannot
 * run.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Controls;
using NormeRex.Impersonation;
using NormeRex.PlugIns;
using System.Windows.Media.Imaging;

namespace App.Helpers
{
    internal class ImpersonationConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// Pack URI template into the NormeRex assembly's resources; {0} takes an image file name
        /// without its extension.
        /// </summary>
        private const string ImagePattern = "pack://application:,,,/NormeRex;component/Assets/Images/{0}.png";
        private static readonly string CheckImagePath = string.Format(ImagePattern, "check16");
        private static readonly string CancelImagePath = string.Format(ImagePattern, "CancelIcon");

        private readonly IImpersonation _impersonation;
        private readonly CredentialsViewModel _credentials = new CredentialsViewModel();
        /// <summary>
        /// One slot per checked aspect, in this order: credentials, folder path, read access, write
        /// access. The slots stay null until a test returns a result without a custom error.
        /// </summary>
        private readonly BitmapImage[] _validationImages = new BitmapImage[4];

        private bool _useImpersonation;
        private string _targetPath;
        private bool _isValidated;
        private bool _isValidationSucceeded;
        private string _validationErrorMessage;
        private readonly RelayCommand _testAccessCommand;

        public ImpersonationConfigurationViewModel(IImpersonation impersonation)
        {
            if (impersonation == null)
            {
                throw new ArgumentNullException("impersonation");
            }

            _impersonation = impersonation;

            // Credential edits must reset the test result and re-query the command's CanExecute,
            // so they go through the same handler as a change of the impersonation flag.
            _credentials.CredentialsChanged += this.OnCredentialsChanged;
            _testAccessCommand = new RelayCommand(this.OnTestAccessCommandExecuted, this.CanTestAccessCommandExecute);
            // Starts with no test result shown.
            this.UpdateValidationStatus();
        }

        private IImpersonation Impersonation => _impersonation;

        public bool UseImpersonation
        {
            get => _useImpersonation;
            private set
            {
                this.Set(ref _useImpersonation, value);
                // Setting the flag also pushes it into Credentials.IsValidationEnabled, which is
                // the value GetSettings later reports as the impersonation flag.
                this.OnUseImpersonationValueChanged();
            }
        }

        public string TargetPath
        {
            get => _targetPath;
            set
            {
                this.Set(ref _targetPath, value);
                this.UpdateValidationStatus();
            }
        }

        public CredentialsViewModel Credentials => _credentials;

        /// <summary>
        /// True only while impersonating with a logon type other than NewCredentials.
        /// </summary>
        public bool CanValidateCredentials => this.UseImpersonation && this.Credentials.SelectedLogonType != LogonType.NewCredentials;

        public bool IsValidated
        {
            get => _isValidated;
            private set => this.Set(ref _isValidated, value);
        }

        public bool IsValidationSucceeded
        {
            get => _isValidationSucceeded;
            private set => this.Set(ref _isValidationSucceeded, value);
        }

        public string ValidationErrorMessage
        {
            get => _validationErrorMessage;
            private set => this.Set(ref _validationErrorMessage, value);
        }

        public BitmapImage[] ValidationImages => _validationImages;

        public RelayCommand TestAccessCommand => _testAccessCommand;

        private void OnCredentialsChanged()
        {
            this.OnUseImpersonationValueChanged();
        }

        private bool CanTestAccessCommandExecute()
        {
            // The command is enabled whenever the credentials model reports no validation errors.
            return !_credentials.HasErrors;
        }

        private void OnUseImpersonationValueChanged()
        {
            // The order is: notify the derived property, sync the credentials' validation flag,
            // reset the test result, then re-query the command.
            this.RaisePropertyChanged(() => this.CanValidateCredentials);
            _credentials.IsValidationEnabled = this.UseImpersonation;
            this.UpdateValidationStatus();
            _testAccessCommand.RaiseCanExecuteChanged();
        }

        private void OnTestAccessCommandExecuted()
        {
            var result = this.ValidateFolderAccess();

            this.IsValidated = true;
            // A custom error means the test could not run, so it counts as a failure and the
            // images from any earlier test are left unchanged.
            this.IsValidationSucceeded = !result.IsCustomError;

            if (result.IsCustomError)
            {
                this.ValidationErrorMessage = "Could not test the folder access: " + result.ErrorMessage;
                return;
            }

            this.OnValidationResultReceived(result);
        }

        private void OnValidationResultReceived(ImpersonationResult result)
        {
            // The indices match the slot order of _validationImages. The array is changed in
            // place, so the notification below is what makes bindings refresh.
            this.SetValidationImage(0, result.IsCredentialsValid);
            this.SetValidationImage(1, result.IsFolderPathValid);
            this.SetValidationImage(2, result.CanRead);
            this.SetValidationImage(3, result.CanWrite);

            this.RaisePropertyChanged(() => this.ValidationImages);
        }

        private void SetValidationImage(int index, bool value)
        {
            // Builds a new BitmapImage from the pack URI on each call.
            _validationImages[index] = value ? CreateOkImage() : CreateCancelImage();
        }

        private BitmapImage CreateOkImage()
        {
            return this.CreateBitmapImage(CheckImagePath);
        }

        private BitmapImage CreateCancelImage()
        {
            return this.CreateBitmapImage(CancelImagePath);
        }

        private BitmapImage CreateBitmapImage(string path)
        {
            return new BitmapImage(new Uri(path));
        }

        private void UpdateValidationStatus()
        {
            this.IsValidated = false;
        }

        private ImpersonationResult ValidateFolderAccess()
        {
            if (this.UseImpersonation)
            {
                // With impersonation on and no username, the access check is skipped and
                // InvalidCredentials is returned at once.
                if (string.IsNullOrEmpty(this.Credentials.Username))
                {
                    return ImpersonationResult.InvalidCredentials;
                }
            }

            var impersonationSettings = this.GetSettings();
            return this.Impersonation.ValidateFolderAccess(impersonationSettings, this.TargetPath);
        }

        public void LoadSettings(string path, ImpersonationSettings impersonationSettings)
        {
            if (impersonationSettings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // UseImpersonation is set first, so Credentials.IsValidationEnabled is already correct
            // when the imported values arrive. Each imported field then fires CredentialsChanged,
            // which resets the test state again.
            this.UseImpersonation = impersonationSettings.UseImpersonation;
            this.TargetPath = path;
            this.Credentials.Import(impersonationSettings);
        }

        public ImpersonationSettings GetSettings()
        {
            // Built entirely from the credentials model; TargetPath is not part of the returned
            // settings.
            return this.Credentials.GetCurrent();
        }
    }
}
