/*
 * The base class for wizard steps. It holds the log and, for steps that need it, the licensing
 * service. Navigation is exposed as events that the hosting wizard subscribes to. Steps call the
 * protected Raise methods to move forward, close or report activation state, and the default Back
 * command raises NavigatingBack. Subclasses may override the back-command methods and
 * ConfirmWizardClosing, which allows closing by default.
 */
using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
	public abstract class WizardStepViewModelBase : ViewModelBase
	{
		readonly ILog _log;
		/// <summary>
		/// This is null when a step is built with the log-only constructor, so such steps must not
		/// use it.
		/// </summary>
		protected readonly IClientLicensing _licensing;

		protected WizardStepViewModelBase(ILog log)
		{
			_log = log ?? throw new ArgumentNullException(nameof(log));

			// The command calls the virtual methods, so subclass overrides take effect even though
			// the command is created here.
			BackCommand = new RelayCommand(BackCommandExecute, BackCommandCanExecute);
			CloseCommand = new RelayCommand(() => RaiseClosing(), () => true);
		}

		protected WizardStepViewModelBase(IClientLicensing licensing, ILog log) : this(log)
		{
			_licensing = licensing ?? throw new ArgumentNullException(nameof(licensing));
		}

		public ILog Log => _log;

		public event Action<WizardStepViewModelBase, WizardStepViewModelBase> NavigatingTo;
		protected void RaiseNavigatingTo(WizardStepViewModelBase step)
		{
			// If nothing is subscribed, the request is dropped without error.
			NavigatingTo?.Invoke(this, step);
		}
		
		public event Func<bool> IsThisStepFirst;

		public bool RaiseIsThisStepFirst()
		{
			if (IsThisStepFirst != null)
				return IsThisStepFirst();

			return false;
		}

		public event Action<WizardStepViewModelBase> NavigatingBack;

		void RaiseNavigatingBack()
		{
			NavigatingBack?.Invoke(this);
		}

		public event Action<WizardStepViewModelBase> Closing;

		protected void RaiseClosing()
		{
			Closing?.Invoke(this);
		}

		public event Action<WizardStepViewModelBase, bool?> ActivationStateUpdated;
		protected void RaiseActivationStateUpdated(bool? state)
		{
			ActivationStateUpdated?.Invoke(this, state);
		}

		RelayCommand _backCommand;
		public RelayCommand BackCommand
		{
			get
			{
				return _backCommand;
			}
			private set
			{
				_backCommand = value;
			}
		}

		RelayCommand _closeCommand;
		public RelayCommand CloseCommand
		{
			get
			{
				return _closeCommand;
			}
			private set
			{
				_closeCommand = value;
			}
		}

		protected virtual bool BackCommandCanExecute()
		{
			return true;
		}

		protected virtual void BackCommandExecute()
		{
			RaiseNavigatingBack();
		}

		public virtual bool ConfirmWizardClosing()
		{
			return true;
		}

		/// <summary>
		/// A step with a tag is skipped together with the step below it when the wizard goes back.
		/// </summary>
		public object OwnerTag { get; set; }
	}
}
