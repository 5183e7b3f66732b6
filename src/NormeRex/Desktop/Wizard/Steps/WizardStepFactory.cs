/*
 * Builds wizard steps by resolving them from the dependency container, and every creation path
 * ends in Create(Func) so that resolution runs on the dispatcher captured in the constructor. The
 * typed helpers resolve a step and then pass their arguments to its Init.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using System;
using System.Windows.Threading;

namespace NormeRex.Desktop.Wizard.Steps
{
	public class WizardStepFactory : IWizardStepFactory
	{
		private readonly IDependencyContainer _container;

		private readonly Dispatcher _uiDispatcher;

		public WizardStepFactory(IDependencyContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			_container = container;
			// CurrentDispatcher belongs to the thread that runs the constructor, so every later
			// Create is marshalled to that thread.
			_uiDispatcher = Dispatcher.CurrentDispatcher;
		}

		private IDependencyContainer Container => _container;

		private Dispatcher UIDispatcher => _uiDispatcher;

		/// <summary>
		/// Resolves the step from the container on the UI dispatcher.
		/// </summary>
		public T Create<T>() where T : IWizardStep
		{
			return Create<T>(() => Container.Resolve<T>());
		}

		public T Create<T>(Action<T> initializer) where T : IWizardStep
		{
			string name = nameof(initializer);
			if (initializer == null)
			{
				throw new ArgumentNullException(name);
			}
			return Create<T>(() =>
			{
				T val = Container.Resolve<T>();
				// The initializer runs inside the same dispatcher call, straight after resolution,
				// so the step is set up on the thread that created it.
				initializer(val);
				return val;
			});
		}

		public T Create<T>(Func<T> factory) where T : IWizardStep
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			// Invoke blocks the caller until the delegate has run on the dispatcher thread and
			// returns its result.
			return UIDispatcher.Invoke(factory);
		}

		public IProgressStep CreateProgress(WizardOperationProcessor processor)
		{
			return Create(delegate(IProgressStep s)
			{
				s.Init(processor);
			});
		}

		public IFailureStep CreateFailure(ErrorDetails errorDetails)
		{
			return Create(delegate(IFailureStep s)
			{
				s.Init(errorDetails);
			});
		}

		public IWarningStep CreateWarning(RichTextMessage message, Func<IWizardStep> nextStepFunc)
		{
			return Create(delegate(IWarningStep s)
			{
				s.Init(message, nextStepFunc);
			});
		}
	}
}
