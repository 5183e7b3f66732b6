namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using GalaSoft.MvvmLight.Command;
    using NormeRex.Desktop.Licensing;
    using NormeRex.Desktop.Licensing.Common;
    using NormeRex.Desktop.Licensing.UI.ViewModels;
    using NormeRex.Desktop.Logging;
    using Xunit;

    /// <summary>
    /// The licence client management (ClientLicensingManagement over LicenseService, the client licensing
    /// on the licence library's stand-in, which always refuses) and the licensing wizard's steps beneath its windows.
    /// The wizard's classes are internal: they are made by name, as the windows make them.
    /// </summary>
    public class LicensingManagementTests : IDisposable
    {
        private static readonly Assembly Library = typeof(ClientLicensingManagement).Assembly;
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly ClientLicensingConfiguration configuration;

        public LicensingManagementTests()
        {
            // A new application id a test: the local settings file lives in a folder named after it.
            configuration = new ClientLicensingConfiguration(Guid.NewGuid().ToString(), "NormeRex Desktop", new[] { "Enhanced Security", "Upgrade from 2.x" })
            {
                CurrentUserRunOnly = true,
                DisableInternetAccess = true,
                IsSubscriptionActivationAllowed = false,
                SupportEmail = "support@example.com"
            };
        }

        public void Dispose()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NormeRex", "Licensing",
                configuration.ApplicationId.ToString());
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        [Fact]
        public void TheLicensingOfAnApplicationRefusesItsLicence()
        {
            // As MADLicense and MantaSerial make it.
            using (var licensing = ClientLicensingManagement.GetLicensingForApplication(configuration))
            {
                var valid = licensing.ValidateLicense(null, false, out ErrorType errorType, out string message);

                Assert.False(valid);
                Assert.Equal(ErrorType.IdentityValidationFailed, errorType);
                Assert.False(string.IsNullOrEmpty(message));
                Assert.Null(licensing.GetCurrentLicenseDetails());
                Assert.False(licensing.CurrentLicenseHasFeature(1));
            }
        }

        [Fact]
        public void AFailedValidationIsShownOnlyWhereTheCallerLetsIt()
        {
            var seen = new List<ErrorType>();
            using (var licensing = new ClientLicensingManagement(configuration, new Log()))
            {
                // Refused before the registration is looked at, and no warning is shown, since the caller says no.
                Assert.False(licensing.ValidateLicense(null, true, errorType => { seen.Add(errorType); return false; }));
            }

            Assert.Equal(ErrorType.IdentityValidationFailed, Assert.Single(seen));
        }

        /// <summary>
        /// From the activation method (serial, the default choice) through the serial to the background step, whose work
        /// starts as its view starts it: the licence library refuses, the step shows its error and no licence is valid.
        /// </summary>
        [Fact]
        public void OnlineSerialActivationIsRefusedWithTheLicensingError()
        {
            var licensing = (IClientLicensing) MakeLicenseService();
            var method = (WizardStepViewModelBase) Make("Activation.Wizard.ActivationMethodStep", licensing, new Log());
            var step = RunToStep(method, "SerialActivationStep", () => ((RelayCommand) Get(method, "NextCommand")).Execute(null));
            Set(step, "Serial", "ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-AZZZZ");
            Set(step, "Email", "user@example.com");

            var operation = RunToStep(step, "BackgroundOperationStep", () => ((RelayCommand) Get(step, "ActivateCommand")).Execute(null));

            Assert.False(RunOperation(operation));
            Assert.False(string.IsNullOrEmpty((string) Get(operation, "Error")));
            Assert.NotNull(licensing.TryValidateCurrentLicense());
        }

        [Fact]
        public void ActualizingTheSerialLicenceIsRefused()
        {
            var step = new SerialLicenseActualizationStepViewModel((IClientLicensing) MakeLicenseService(), new Log());
            // Next waits for a choice; choosing online clears offline.
            Assert.False(step.NextCommand.CanExecute(null));
            step.IsOfflineActivation = true;
            step.IsOnlineActivation = true;
            Assert.False(step.IsOfflineActivation);
            Assert.True(step.NextCommand.CanExecute(null));

            var operation = RunToStep(step, "BackgroundOperationStep", () => step.NextCommand.Execute(null));

            // No licence to take off this machine, so nothing is re-activated.
            Assert.False(RunOperation(operation));
            Assert.False(string.IsNullOrEmpty((string) Get(operation, "Error")));
        }

        [Fact]
        public void TheSerialActivationWizardStartsOnTheActivationMethodAndGoesBackToIt()
        {
            var mode = Enum.Parse(Library.GetType("NormeRex.Desktop.Licensing.UI.Models.WizardMode", true), "ActivationSerial");
            var wizard = Make("Activation.Wizard.LicenseWizardViewModel", new RefusedLicenceDetails(), new Log(), mode);

            Assert.Equal("NormeRex Desktop - License Activation Wizard", Get(wizard, "Title"));
            var first = (WizardStepViewModelBase) Get(wizard, "CurrentStep");
            Assert.Equal("ActivationMethodStep", first.GetType().Name);
            Assert.True(first.RaiseIsThisStepFirst());

            // Serial activation is the default choice.
            ((RelayCommand) Get(first, "NextCommand")).Execute(null);
            var next = (WizardStepViewModelBase) Get(wizard, "CurrentStep");
            Assert.Equal("SerialActivationStep", next.GetType().Name);
            Assert.False(next.RaiseIsThisStepFirst());

            next.BackCommand.Execute(null);
            Assert.Same(first, Get(wizard, "CurrentStep"));
        }

        [Fact]
        public void TheActivationResultTellsTheActivationsLeftAndTheSupportEnd()
        {
            var create = Library.GetType("Activation.Wizard.ActivationResultViewModel", true).GetMethod("CreateWithDetails", Members);
            var supportEnd = new DateTime(2030, 1, 31);

            var unlimited = create.Invoke(null, new object[] { new Log(), new SerialStatus { MaxActivations = 3, ActivationsUsed = 1 }, new LicenseDetails { SupportEndDate = supportEnd } });
            var expiring = create.Invoke(null, new object[] { new Log(), null, new LicenseDetails { SupportEndDate = supportEnd, ExpirationDate = supportEnd } });

            Assert.Equal("You have successfully activated the application.\r\n(This license allows you to install the software on 2 further machines.)"
                + "\r\nThis license includes free technical support and product upgrades until " + supportEnd.ToShortDateString()
                + ". (Note the software will continue to operate after this period.).", Get(unlimited, "Message"));
            // A licence that expires gets no support note; an unknown activation status a warning.
            Assert.Equal("You have successfully activated the application.\r\nWarning: Could not retrieve your current activation status. Please contact your administrator.",
                Get(expiring, "Message"));
        }

        private object MakeLicenseService()
        {
            return Make("NormeRex.Desktop.Licensing.UI.LicenseService", configuration, new Log());
        }

        private static object Make(string typeName, params object[] arguments)
        {
            return Activator.CreateInstance(Library.GetType(typeName, true), Members, null, arguments, null);
        }

        private static object Get(object target, string property)
        {
            return target.GetType().GetProperty(property, Members).GetValue(target);
        }

        private static void Set(object target, string property, object value)
        {
            target.GetType().GetProperty(property, Members).SetValue(target, value);
        }

        /// <summary>
        /// The step the given action navigates to, of the type named.
        /// </summary>
        private static WizardStepViewModelBase RunToStep(WizardStepViewModelBase step, string stepName, Action action)
        {
            WizardStepViewModelBase target = null;
            step.NavigatingTo += (sender, to) => target = to;
            action();
            Assert.Equal(stepName, target.GetType().Name);
            return target;
        }

        /// <summary>
        /// Runs the background step's operation as its view does (on ActivationStateUpdated2, StartBackgroundWork) and gives
        /// whether it succeeded, as the step reports it when done.
        /// </summary>
        private static bool RunOperation(WizardStepViewModelBase operation)
        {
            bool? succeeded = null;
            using (var done = new ManualResetEventSlim())
            {
                operation.GetType().GetEvent("ActivationStateUpdated2").AddEventHandler(operation, new Action<bool>(success => { succeeded = success; done.Set(); }));
                operation.GetType().GetMethod("StartBackgroundWork").Invoke(operation, null);
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            }
            return succeeded.Value;
        }

        /// <summary>
        /// The details the screens show (the application's name and the user's email) for a licence that does not
        /// validate: every check and every activation refuses.
        /// </summary>
        private sealed class RefusedLicenceDetails : IClientLicensing
        {
            private const string Refused = "The license is not valid.";

            public bool DisableInternetAccess => true;
            public IEnumerable<LicenseType> AvailableActivationTypes => new[] { LicenseType.Serial };
            public LicenseType? GetCurrentLicenseType() => null;
            public bool CheckRegistrationOnServer(string email, RegistrationDetails registrationDetails) => false;
            public string TryValidateCurrentLicense() => Refused;
            public bool TryActivateSerialLicense(string serial, string email, out bool isStatic, out string errorMessage)
            {
                isStatic = false;
                errorMessage = Refused;
                return false;
            }
            public SerialStatus GetSerialStatus(string serial) => null;
            public string TryActivateSubscriptionLicense(string username, string password) => Refused;
            public string TryActivateManually(string licenseKey) => Refused;
            public string GetActivationUri(string serial, string email) => null;
            public LicenseDetails GetCurrentLicenseDetails() => new LicenseDetails { ApplicationName = "NormeRex Desktop", Email = "user@example.com" };
            public bool GetIsRegistrationDesirable() => true;
            public string DeactivateLicenseLocally() => Refused;
            public string DeactivateLicenseOnServer() => Refused;
            public string GetDeactivationUri(out string errorMessage)
            {
                errorMessage = Refused;
                return null;
            }
            public string SaveRegistrationDetails(RegistrationDetails registrationDetails) => Refused;
        }
    }
}
