using System;
using System.IO;
using System.Linq;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Common;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    /// <summary>
    /// First wizard step: picks a default name, validates it against path length, and writes the
    /// name and description into the builder.
    /// </summary>
    public class ProtocolNameStepViewModel : ProtocolWizardStepViewModelBase
    {
        public const string DefaultProtocolPath = "My Protocol";
        /// <summary>
        /// 260 is the classic Windows MAX_PATH limit on a full path.
        /// </summary>
        private const int PathLengthDevLimit = 260;

        private string _protocolName;
        private string _protocolDescription;
        private string _validationMessage;
        private bool _disableProtocolNameEdit;
        private readonly TemplatedDestinationViewModel _destination
            = new TemplatedDestinationViewModel( false, null, false );

        public ProtocolNameStepViewModel( ProtocolWizardContext context ) : base(context)
        {
            IsBackButtonAvailable   = true;
            IsNextButtonAvailable   = true;
            NextCommand             = new RelayCommand(ExecuteForwardCommand);

            // if the protocol name does not exist (the user did not select a preset in the press
            // of the "Start a Protocol" button, we will generate a default name based on it's
            // contents. If it has a name, disable the textbox to prevent the user from changing it.
            if (string.IsNullOrEmpty(_context.RequestedProtocolName))
            {
                // For measurements the default name is the first selected file's name without its
                // extension.
                if (context.DataOrigin == DataOriginType.Measurements)
                {
                    _protocolName = Path.GetFileNameWithoutExtension( context.RawFilesSelection.IsMultipleFileSelection ? context.RawFilesSelection.MultipleFilePaths.FirstOrDefault() : context.RawFilesSelection.SingleFilePath);
                }
                else
                {
                    _protocolName = _context.ProtocolNameFromLayout();
                }
            } else
            {
                // A name requested up front is fixed, so the text box is disabled.
                DisableProtocolNameEdit     = true;
                _protocolName = _context.RequestedProtocolName;
            }

            // see what validation bits need to show...
            if (!HasValidationMessage)
            {
                // Only on a clean validation is the name replaced by the file name part of the
                // generated target path, which can differ from what was typed.
                _protocolName = ValidatedProtocolName();
            }
            _context.Builder.Name = _protocolName;

            _protocolDescription = "";
        }

        #region display properties

        public string StepCaption
        {
            get { return (!DisableProtocolNameEdit)
                    ? "Name your protocol and optionally provide a description."
                    : "Optionally provide a description for the new protocol."; }
        }

        /// <summary>
        /// The name of the file that will become your protocol.
        /// </summary>
        public string Name
        {
            get
            {
                return _protocolName;
            }
            set
            {
                if (value == _protocolName) return;
                _protocolName = value;
                _context.Builder.Name = _protocolName;
                // The validation call runs for its side effect of setting ValidationMessage; its
                // return value is ignored on purpose, so the typed text is never rewritten.
                RaisePropertyChanged(() => Name);

                // somewhat trap for the messages
                var error_doNotUse = ValidatedProtocolName();
            }
        }

        /// <summary>
        /// A (slightly) lengthier explanation of what this is for.
        /// </summary>
        public string Description
        {
            get
            {
                return _protocolDescription;
            }
            set
            {
                if (value == _protocolDescription)
                {
                    return;
                }
                _protocolDescription = value;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Shows if the selected name is valid or not.
        /// If this message is set, the next button will be disabled.
        /// </summary>
        public string ValidationMessage
        {
            get { return _validationMessage; }
            private set
            {
                if (value == _validationMessage)
                {
                    return;
                }

                _validationMessage = value;
                RaisePropertyChanged(() => ValidationMessage);
                RaisePropertyChanged(() => HasValidationMessage);

                // Keeps the Next button in step with the message: any message disables it.
                CanMoveForward = !HasValidationMessage;
                NextCommand.RaiseCanExecuteChanged();
            }
        }

        public bool DisableProtocolNameEdit
        {
            get { return _disableProtocolNameEdit; }
            set { _disableProtocolNameEdit = value; }
        }

        /// <summary>
        /// Check to see if the validation message is set (not empty).
        /// </summary>
        public bool HasValidationMessage
        {
            get { return !string.IsNullOrEmpty(ValidationMessage); }
        }

        public TemplatedDestinationViewModel Destination
        {
            get { return _destination; }
        }
        #endregion

        protected override void BackCommandExecute()
        {
            // Clear the protocol name...
            _context.Builder.Name = "";
            _context.Builder.Description = "";
            base.BackCommandExecute();
        }

        private string ValidatedProtocolName()
        {
            // Cleared first so that a valid name removes the message left by an earlier check.
            ValidationMessage = null;
            if (string.IsNullOrWhiteSpace(Name))
            {
                ValidationMessage = "The protocol file name is empty. Please enter a name.";
                return null;
            }

            // A requested name passes true to GenerateTargetProtocolPath and a generated one
            // passes null, so the two cases can produce different paths.
            var targetProtocolPath = !string.IsNullOrEmpty(_context.RequestedProtocolName)
                ? _context.GenerateTargetProtocolPath(AdminData.ProtocolsFolderPath, Name, true)
                : _context.GenerateTargetProtocolPath(AdminData.ProtocolsFolderPath, Name, null);
            // The full target path is measured, so a long protocols folder shortens the usable
            // name.
            if (targetProtocolPath.Length > PathLengthDevLimit)
            {
                ValidationMessage = "The protocol file name is too long. Please select a shorter name and try again.";
            }

            return Path.GetFileNameWithoutExtension(targetProtocolPath);
        }

        private void ExecuteForwardCommand()
        {
            // Surrounding whitespace is removed only here, when leaving the step; validation
            // checks the untrimmed text.
            _context.Builder.Name = Name.Trim();
            _context.Builder.Description = Description;

            RaiseNavigatingTo( new ProtocolDetailsStepViewModel( _context ) );
        }

        public void UpdateResultsNaming( FilePath destination )
        {
            _context.ResultsNaming = destination;
        }
    }
}
