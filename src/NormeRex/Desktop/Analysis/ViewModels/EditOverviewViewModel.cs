/*
 * Holds the editable name and description of a protocol and keeps a validation message in step
 * with the name. Every assignment to Name recomputes the message. HasValidationMessage is derived
 * from that message, so the ValidationMessage setter notifies both properties.
 */
using System;
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class EditOverviewViewModel : ViewModelBase
    {
        private const String ValidationError = "The protocol name cannot be empty.";
        private String name;
        private String description;
        private String validationMessage;
        
        public EditOverviewViewModel()
        {
        }

        public String Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                RaisePropertyChanged(() => this.Name);

                // Validation runs only when Name is assigned, so a new instance shows no error
                // until the first assignment, even though its name is null.
                UpdateValidationMessage(this.name);
            }
        }

        private void UpdateValidationMessage(String name)
        {
            // Null or "" fails; a whitespace-only name such as " " passes.
            ValidationMessage = String.IsNullOrEmpty(name) ? ValidationError : String.Empty;
        }

        public String Description
        {
            get { return this.description; }
            set
            {
                this.description = value;
                RaisePropertyChanged(() => this.Description);
            }
        }

        public String ValidationMessage
        {
            get { return this.validationMessage; }
            set
            {
                this.validationMessage = value;
                RaisePropertyChanged(() => this.ValidationMessage);
                RaisePropertyChanged(() => this.HasValidationMessage);
            }
        }

        public Boolean HasValidationMessage => !String.IsNullOrEmpty(ValidationMessage);
    }
}
