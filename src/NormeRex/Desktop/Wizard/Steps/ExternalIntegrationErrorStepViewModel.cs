/*
 * Wizard step shown when an external integration check fails, exposing the failure details from
 * the Response handed to Init. Back is enabled and Next is disabled. Init must run before any
 * property is read, since each one dereferences the stored Response.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.External;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class ExternalIntegrationErrorStepViewModel : WizardStepViewModelBase
    {
        private Response _response;

        
        public ExternalIntegrationErrorStepViewModel(IDependencyContainer container) 
            : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = false;
        }

        private Response Response
        {
            get { return _response; }
            set { _response = value; }
        }

        public void Init(Response response)
        {
            Response = response;
        }

        /// <summary>
        /// Installing is offered only when the application is missing or its version is obsolete;
        /// any other failure just shows ErrorMessage.
        /// </summary>
        public bool CanInstallToFix
        {
            get { return Response.IsApplicationAbsent || Response.IsVersionObsolete; }
        }

        public bool IsVersionIncompatible
        {
            get { return Response.IsVersionObsolete; }
        }
        
        public string ErrorMessage
        {
            get { return Response.ErrorMessage; }
        }
    }
}
