using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex;
using NormeRex.PlugIns.Desktop;
using NormeRex.Security;
using NormeRex.Security.Data.Models;

namespace App.Auditing
{
    /// <summary>
    /// The view model for the SignDialogWindow view.
    /// </summary>
    internal class SignDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Whether the document should be saved if signed.
        /// </summary>
        private bool _shouldTakeAuthorship;

        /// <summary>
        /// Whether the document should be made writable if signed.
        /// </summary>
        private bool _shouldMakeWritable;

        /// <summary>
        /// The username.
        /// </summary>
        private string _userName;

        /// <summary>
        /// The dialog title.
        /// </summary>
        private string _title;

        /// <summary>
        /// The document name.
        /// </summary>
        private string _documentName;

        /// <summary>
        /// Whether to make the save option available.
        /// </summary>
        private bool _isSaveOptionAvailable;

        /// <summary>
        /// Whether the save should be enabled.
        /// </summary>
        private bool _shouldSaveDocument = true;

        /// <summary>
        /// The caption for the save option.
        /// </summary>
        private string _saveOptionTitle;

        /// <summary>
        /// Whether the save option should be available.
        /// </summary>
        private bool _isSaveOptionEnabled = true;

        /// <summary>
        /// The reasons collection.
        /// </summary>
        private readonly ObservableCollection<ElectronicSignatureDefinitionsReason> _reasons
            = new ObservableCollection<ElectronicSignatureDefinitionsReason>();

        /// <summary>
        /// The currently selected signing reason.
        /// </summary>
        private ElectronicSignatureDefinitionsReason _selectedReason;

        /// <summary>
        /// Initializes a new instance of <see cref="SignDialogViewModel"/>.
        /// </summary>
        public SignDialogViewModel()
        {
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get => _userName;
            set
            {
                if (Equals(_userName, value))
                    return;
                _userName = value;
                // The name-less overload takes the caller's member name.
                RaisePropertyChanged();
                RaisePropertyChanged("CanSign");
            }
        }

        /// <summary>
        /// The dialog title.
        /// </summary>
        public string Title
        {
            get => _title;
            private set
            {
                if (Equals(_title, value))
                    return;
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// The document name.
        /// </summary>
        public string DocumentName
        {
            get => _documentName; 
            private set
            {
                if (Equals(_documentName, value))
                    return;
                _documentName = value;
                RaisePropertyChanged(() => DocumentName);
            }
        }

        /// <summary>
        /// Whether to make the save option available.
        /// </summary>
        public bool IsSaveOptionAvailable
        {
            get => _isSaveOptionAvailable;
            private set
            {
                if (_isSaveOptionAvailable == value)
                    return;
                _isSaveOptionAvailable = value;
                RaisePropertyChanged(() => IsSaveOptionAvailable);
            }
        }

        /// <summary>
        /// Whether to save the document upon signing.
        /// </summary>
        public bool ShouldSaveDocument
        {
            get => _shouldSaveDocument;
            set
            {
                if (_shouldSaveDocument == value)
                    return;
                _shouldSaveDocument = value;
                RaisePropertyChanged(() => ShouldSaveDocument);
                RaisePropertyChanged(() => ShouldTakeAuthorship);
                RaisePropertyChanged(() => ShouldMakeWritable);
            }
        }

        /// <summary>
        /// Whether to enable the save option.
        /// </summary>
        public bool IsSaveOptionEnabled
        {
            get => _isSaveOptionEnabled;
            set
            {
                if (_isSaveOptionEnabled == value)
                    return;
                _isSaveOptionEnabled = value;
                RaisePropertyChanged(() => IsSaveOptionEnabled);
            }
        }

        /// <summary>
        /// The caption for the save option.
        /// </summary>
        public string SaveOptionTitle
        {
            get => _saveOptionTitle;
            private set
            {
                if (Equals(_saveOptionTitle, value))
                    return;
                _saveOptionTitle = value;
                RaisePropertyChanged(() => SaveOptionTitle);
            }
        }

        /// <summary>
        /// The available signing reasons.
        /// </summary>
        public IEnumerable<ElectronicSignatureDefinitionsReason> Reasons => _reasons;

        /// <summary>
        /// The chosen reason.
        /// </summary>
        public ElectronicSignatureDefinitionsReason SelectedReason
        {
            get => _selectedReason;
            private set
            {
                if (_selectedReason == value)
                    return;
                _selectedReason = value;
                // Runs before the change notifications so that bindings refreshed below see the
                // save state that matches the new reason.
                ResolveActionsState(value);
                RaisePropertyChanged(() => SelectedReason);
                RaisePropertyChanged(() => SelectedReasonIndex);
                // CanSign is raised by name even though this class declares no such property;
                // bindings to it will not resolve.
                RaisePropertyChanged("CanSign");
                RaisePropertyChanged(() => ShouldTakeAuthorship);
                RaisePropertyChanged(() => ShouldMakeWritable);
            }
        }

        /// <summary>
        /// The index of the currently selected signing reason.
        /// </summary>
        public int SelectedReasonIndex
        {
            // Returns -1 when nothing is selected or the selection is not in the list.
            get => _reasons.IndexOf(SelectedReason);
            set
            {
                // Indices outside 0..Count-1 are ignored, for example the -1 a ComboBox sends
                // while its items are cleared, so the previous reason stays selected.
                if (value <= -1)
                    return;
                if (value >= _reasons.Count)
                    return;
                SelectedReason = _reasons[value];
            }
        }

        /// <summary>
        /// Whether the document should be saved by the signer.
        /// </summary>
        public bool ShouldTakeAuthorship
        {
            // With no reason selected (before Configure selects one, or for an empty list) only the
            // flags decide.
            get => _shouldTakeAuthorship && ShouldSaveDocument && SelectedReason?.HasAction(ActionType.TakeAuthorship) != true;
        }

        /// <summary>
        /// Whether the document should be made writable by the signer.
        /// </summary>
        public bool ShouldMakeWritable
        {
            // A reason with a Lock action always yields false; with no reason only the flag decides.
            get => _shouldMakeWritable && SelectedReason?.HasAction(ActionType.Lock) != true;
        }

        /// <summary>
        /// Prepares the view model for use.
        /// </summary>
        /// <param name="reasons">The available signing reasons.</param>
        /// <param name="saveOption">Whether the save option should be available to the user.</param>
        /// <param name="shouldSaveDocument">Whether the default state should be selected.</param>
        /// <param name="shouldEnableSaveOption">Whether the save option should be enabled.</param>
        /// <param name="documentName">The name of the document.</param>
        public void Configure(IEnumerable<ElectronicSignatureDefinitionsReason> reasons, bool saveOption,
                              bool shouldSaveDocument, bool shouldEnableSaveOption, string documentName)
        {
            DocumentName = documentName;
            // Throws a NullReferenceException on a null documentName. For "buffer prep" the title
            // becomes "Sign Assay " followed by the title-cased name.
            var assayName = $"Assay {documentName.ToTitleCase()}";
            Title = $"Sign {assayName}";
            IsSaveOptionAvailable = saveOption;
            // The constructor default is true, but it is overwritten here on each call.
            _shouldTakeAuthorship = shouldSaveDocument;
            _shouldMakeWritable = shouldEnableSaveOption;
            // These two properties are computed, so they need explicit notifications after their
            // backing fields change.
            RaisePropertyChanged(() => ShouldTakeAuthorship);
            RaisePropertyChanged(() => ShouldMakeWritable);
            SaveOptionTitle = $"Save {assayName}";

            // The null check on reasons comes after the title and flags are assigned, so an
            // ArgumentNullException still leaves those values changed.
            if (reasons == null)
                throw new ArgumentNullException(nameof(reasons));
            // Clear-then-add keeps the same collection instance the ComboBox is bound to, so the
            // binding keeps working across repeated Configure calls.
            _reasons.Clear();
            foreach (var reason in reasons)
            {
                _reasons.Add(reason);
            }
            // Selects the first reason, or null for an empty list; null leaves the Sign button
            // inert.
            SelectedReason = _reasons.FirstOrDefault();
        }

        /// <summary>
        /// Resolves the view state given the selected signing reason.
        /// </summary>
        /// <param name="reason">The signing reason.</param>
        private void ResolveActionsState(ElectronicSignatureDefinitionsReason reason)
        {
            // A reason that locks or unlocks forces the save on and disables the checkbox, so the
            // user cannot untick it. A null reason or null Action list gives null, which leaves
            // the option editable.
            var shouldSave = reason?.Action?
                                          .Any(action => action.Type == ActionType.Lock || 
                                                         action.Type == ActionType.Unlock);
            if (shouldSave == true)
            {
                // Assigned before IsSaveOptionEnabled so the checkbox is already ticked when it
                // becomes disabled.
                ShouldSaveDocument = true;
            }
            IsSaveOptionEnabled = shouldSave != true;
        }
    }
}
