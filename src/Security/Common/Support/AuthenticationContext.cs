/*
 * Backs a credential dialog that collects a user name and password, checks them against validation
 * rules, passes them to the injected validator delegate and signals the host through Completed.
 * The host calls ApplyConfig first to seed the identity, default domain, message and title, and a
 * non-empty identity there switches the dialog into resume mode. Bound UserName and Password
 * setters feed the rules and the derived Domain and CanRetry values. ApplyCredentialsCommand
 * consumes one of the retries and either keeps the dialog open for another try or stores
 * AuthenticationResult and raises Completed.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Validation;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;

namespace Security.Common.Support
{
    internal class AuthenticationContext : ValidationViewModel
    {
        private const string LocalMachineDomain = "Local Machine";
        private const int MaxRetries = 3;

        private string customTitle;
        private string userName;
        private string password;
        private string defaultDomain;
        private string specifiedDomain;
        private string message;
        private bool isResumeDialog;
        private AuthenticationResult authenticationResult;
        private readonly ILog log;
        private readonly AuthenticationValidator validator;
        private readonly RelayCommand applyCredentialsCommand;
        private readonly RelayCommand cancelCommand;
        /// <summary>
        /// Starts at 3 and is decremented once per submitted attempt that passes validation; a
        /// resume dialog gets up to three validator calls.
        /// </summary>
        private int retriesLeft = MaxRetries;

        public AuthenticationContext(ILog log, AuthenticationValidator validator)
        {
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
            // keepTargetAlive false makes MvvmLight hold the target through a weak reference, so
            // the commands do not keep this object alive.
            this.applyCredentialsCommand = new RelayCommand(ApplyCredentials, keepTargetAlive: false);
            // Cancel raises Completed without assigning AuthenticationResult, so the host sees
            // whatever value it already held.
            this.cancelCommand = new RelayCommand(RaiseCompleted, keepTargetAlive: false);

            AddValidationRules();
        }

        private string DefaultTitle => this.isResumeDialog ? "Resume" : "Log In";

        private string CustomTitle
        {
            get => this.customTitle;
            set
            {
                if (Equals(this.customTitle, value)) return;
                this.customTitle = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Title => this.CustomTitle ?? this.DefaultTitle;

        public string UserName
        {
            get => this.userName;
            set
            {
                this.userName = value;
                // Re-derives the domain on each keystroke so that Domain follows whatever prefix
                // or suffix the typed name carries.
                this.SpecifiedDomain = ParseDomain(value);
                RaisePropertyChanged(nameof(UserName));
                this.applyCredentialsCommand.RaiseCanExecuteChanged();
            }
        }

        private static string ParseDomain(string givenUserName)
        {
            Identity.ParseIdentityName(givenUserName, out var userName, out var domain);

            return domain;
        }

        public string Password
        {
            get => this.password;
            set
            {
                this.password = value;
                // CanRetry depends on the password, so clearing it after a failed attempt makes
                // the retry hint show up.
                RaisePropertyChanged(() => this.CanRetry);
                RaisePropertyChanged(() => Password);
            }
        }

        private string DefaultDomain
        {
            get => this.defaultDomain;
            set
            {
                if (Equals(this.defaultDomain, value)) return;
                this.defaultDomain = value;
                RaisePropertyChanged(nameof(Domain));
            }
        }

        private string SpecifiedDomain
        {
            get => this.specifiedDomain;
            set
            {
                if (Equals(this.specifiedDomain, value)) return;
                this.specifiedDomain = value;
                RaisePropertyChanged(nameof(Domain));
            }
        }

        public string Domain
        {
            get
            {
                // The domain parsed from the typed name takes precedence; Str.E decides when the
                // configured default is used instead.
                var domain = Str.E(this.SpecifiedDomain)
                    ? this.DefaultDomain
                    : this.SpecifiedDomain;

                // A domain that WinContext.IsContextLocal accepts is shown as the fixed "Local
                // Machine" label rather than its raw value.
                return WinContext.IsContextLocal(domain)
                    ? LocalMachineDomain
                    : domain;
            }
        }

        public int RetriesLeft
        {
            get => this.retriesLeft;
            private set
            {
                this.retriesLeft = value;
                RaisePropertyChanged(nameof(RetriesLeft));
                RaisePropertyChanged(nameof(CanRetry));
            }
        }

        /// <summary>
        /// True only between attempts of a resume dialog: after the first failure (2 left) with the
        /// password cleared, it is true; it is false before any attempt (3 left) and after the last
        /// one (0 left).
        /// </summary>
        public bool CanRetry => this.isResumeDialog
                                && this.retriesLeft > 0
                                && this.retriesLeft < MaxRetries
                                && string.IsNullOrEmpty(this.password);

        public string Message
        {
            get => this.message;
            private set
            {
                if (Equals(this.message, value)) return;
                this.message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public bool IsResumeDialog
        {
            get => this.isResumeDialog;
            private set
            {
                if (this.isResumeDialog == value)
                    return;

                this.isResumeDialog = value;
                RaisePropertyChanged(nameof(IsResumeDialog));
            }
        }

        public AuthenticationResult AuthenticationResult
        {
            get => this.authenticationResult;
            private set => this.authenticationResult = value;
        }

        private ILog Log => this.log;
        private AuthenticationValidator Validator => this.validator;

        public RelayCommand ApplyCredentialsCommand => this.applyCredentialsCommand;
        public RelayCommand CancelCommand => this.cancelCommand;

        public void ApplyConfig(AuthenticationDialogConfig config)
        {
            Log.Debug(
                $"AuthDialog config: {config.Identity};{config.DefaultDomain};{config.Title}"
                , null);

            // UserName is assigned before IsResumeDialog because resume mode is derived from it.
            this.UserName = config.Identity;
            this.DefaultDomain = config.DefaultDomain;
            this.IsResumeDialog = !string.IsNullOrEmpty(this.UserName);

            this.Message = config.Message;
            // A null title makes Title fall back to "Resume" or "Log In".
            this.CustomTitle = config.Title;
        }

        private void AddValidationRules()
        {
            AddRule(() => UserName,
                new[]
                {
                    new ValidationRule(
                        () => !Str.E(UserName),
                        () => "The username is empty. Please enter a username."),
                    new ValidationRule(
                        () =>
                        {
                            // The name is combined with the default domain, so an entry is
                            // rejected when splitting it leaves either the user part or the domain
                            // part failing the Str.E check.
                            var identity = new UserIdentity(this.UserName, this.DefaultDomain);

                            return !Str.E(identity.UserName) &&
                                   !Str.E(identity.Domain);
                        },
                        () =>
                            "The username contains invalid characters, their combination, or both. Please enter your username again."
                    )
                }
            );

            AddRule(() => Password,
                new[]
                {
                    new ValidationRule(
                        () => !Str.E(Password),
                        () => "The password is empty. Please enter a password.")
                }
            );
        }

        private void ApplyCredentials()
        {
            // Rule failures show the current error text and return before RetriesLeft is touched,
            // so invalid input never uses up an attempt.
            if (HasErrors)
            {
                MessageBox.Show(Error, "Incorrect Credentials", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Decremented before validating, so the first call to the validator already sees 2
            // retries left.
            this.RetriesLeft--;

            var credentials = new UserCredentials(this.UserName, this.Password, this.DefaultDomain);

            Log.Debug("AuthDialog validates credentials: `" + credentials.Identity + "`.",
                null);

            var result = Validator?.Invoke(credentials) ?? AuthenticationResult.Success(credentials);

            // Only a resume dialog loops: a retryable failure with retries remaining clears the
            // password and keeps the dialog open. The third failure (0 left), a non-retryable
            // failure, or any result outside resume mode falls through to completion.
            if (this.IsResumeDialog && !result.IsSuccess && result.CanRetry &&
                this.retriesLeft > 0
            )
            {
                this.Password = string.Empty;
                return;
            }

            this.AuthenticationResult = result;
            this.RaiseCompleted();
        }

        public event Action Completed;

        private void RaiseCompleted()
        {
            this.Completed?.Invoke();
        }
    }
}
