/*
 * View model for the validator window. The user picks a file through BrowseCommand, optionally
 * turns on RequireCurrentMachineCertificate, and runs ValidateCommand. That command calls the file
 * validation service and exposes IsValidated, IsValid and the log's messages. Any change of file
 * path clears the log and the validated flag, and re-checks whether validation may run. The log is
 * the container's singleton, so ValidationOutput shows whatever the service wrote there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using CertificateValidation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Unity;

namespace NormeRex.Desktop.DataCertification.Validator.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly IUnityContainer _container;
        private readonly CertificateFileValidationService _validator;
        private readonly ValidationLog _dataCertificationLogger;
        private string _filePath;
        private bool _requireCurrentMachineCertificate;
        private bool _isValidated;
        private bool _isValid;
        private readonly RelayCommand _browseCommand;
        private readonly RelayCommand _validateCommand;

        public MainWindowViewModel(IUnityContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _validator = container.Resolve<CertificateFileValidationService>();
            _dataCertificationLogger = container.Resolve<ValidationLog>();
            _browseCommand = new RelayCommand(OnBrowse);
            // ValidateCommand is enabled only while CanValidate finds the file on disk.
            _validateCommand = new RelayCommand(OnValidate, CanValidate);
        }

        private IUnityContainer Container => _container;

        private CertificateFileValidationService Validator => _validator;

        private ValidationLog DataCertificationLogger => _dataCertificationLogger;

        public string FilePath
        {
            get => _filePath;
            set
            {
                // Assigning the same path does nothing, so the results of the last run stay
                // visible.
                if (_filePath == value) return;
                _filePath = value;
                RaisePropertyChanged();
                // reset state when the file has been updated
                ResetState();
                // Whether the command is enabled depends on the path, so it is re-queried after
                // every change.
                ValidateCommand.RaiseCanExecuteChanged();
            }
        }

        public bool RequireCurrentMachineCertificate
        {
            get => _requireCurrentMachineCertificate;
            set
            {
                if (_requireCurrentMachineCertificate == value) return;
                _requireCurrentMachineCertificate = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The log's messages; the view shows them as one text, so a change is raised whenever the
        /// log is cleared or filled.
        /// </summary>
        public IEnumerable<string> ValidationOutput => DataCertificationLogger.Messages;

        public bool IsValidated
        {
            get => _isValidated;
            private set
            {
                if (_isValidated == value) return;
                _isValidated = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Meaningful only while IsValidated is true. ResetState clears IsValidated but leaves this
        /// at its last value.
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            private set
            {
                if (_isValid == value) return;
                _isValid = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand BrowseCommand => _browseCommand;

        public RelayCommand ValidateCommand => _validateCommand;

        private void OnValidate()
        {
            // Clearing first keeps messages from an earlier run out of this run's output.
            ResetState();
            // The checkbox value is passed along with the path, so each run uses the option as set
            // at the moment the command runs.
            var certificationResult = _validator.TryValidateFile(FilePath, RequireCurrentMachineCertificate);
            IsValidated = true;
            IsValid = certificationResult.IsValid;
            // The view does not observe the log itself, so the change is raised here after the
            // service has filled it.
            RaisePropertyChanged(nameof(ValidationOutput));
        }

        private void OnBrowse()
        {
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                Title = "Select a File to Validate"
            };
            // ShowDialog returns a nullable bool, and only an explicit true means a file was
            // chosen. Cancel leaves the path unchanged. A new path goes through the FilePath
            // setter, which resets the state.
            if (dialog.ShowDialog(Application.Current.MainWindow) == true)
                FilePath = dialog.FileName;
        }

        private void ResetState()
        {
            IsValidated = false;
            DataCertificationLogger.Clear();
            RaisePropertyChanged(nameof(ValidationOutput));
        }

        private bool CanValidate()
        {
            // File.Exists returns false for a null or empty path, so the command stays disabled
            // until a file is chosen.
            return File.Exists(FilePath);
        }
    }
}
