namespace NormeRex.Desktop.Wizard.Steps
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Threading.Tasks;

    using NormeRex.Desktop.Dialogs;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;

    /// <summary>
    /// Represents the progress step.
    /// </summary>
    /// <seealso cref="WizardStepViewModelBase" />
    /// <seealso cref="IProgressStep"/>
    public class ProgressStepViewModel : WizardStepViewModelBase, IProgressStep
    {
        private WizardOperationProcessor processor;
        private readonly ILog log;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressStepViewModel"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public ProgressStepViewModel(IDependencyContainer container)
            : base(container)
        {
            this.log = this.Container.Resolve<ILog>();
        }
        
        /// <summary>
        /// Gets or sets the processor.
        /// </summary>
        /// <value>
        /// The processor.
        /// </value>
        private WizardOperationProcessor Processor
        {
            get
            {
                return this.processor;
            }

            set
            {
                this.processor = value;
            }
        }

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>
        /// The log.
        /// </value>
        private ILog Log
        {
            get
            {
                return this.log;
            }
        }

        /// <summary>
        /// Initializes the specified processor.
        /// </summary>
        /// <param name="processor">The processor.</param>
        /// <exception cref="System.ArgumentNullException">processor</exception>
        public void Init(WizardOperationProcessor processor)
        {
            if (processor == null)
            {
                throw new System.ArgumentNullException(nameof(processor));
            }

            this.Processor = processor;
        }

        /// <summary>
        /// Starts asyncronous execution of the processor.
        /// </summary>
        public async void Start()
        {
            // This is async void, so any exception escaping StartAsync is not caught here;
            // StartAsync turns processor failures into an error step instead.
            var nextStep = await this.StartAsync();
            // Navigation is raised after the await, so it runs on the captured context, normally
            // the UI thread.
            this.RaiseNavigatingTo(nextStep);
        }

        /// <summary>
        /// Starts the asynchronous.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        [HandleProcessCorruptedStateExceptions]
        private async Task<IWizardStep> StartAsync()
        {
            // The processor runs on a thread-pool thread, so it must not touch UI objects
            // directly.
            return await Task.Run(() =>
            {
                try
                {
                    // Processor is set only by Init; if Start is called before Init, the null
                    // delegate call is caught below and reported as a failure.
                    return this.Processor();
                }
                catch (Exception exception)
                {
                    // Users see only this generic message, while the exception itself goes only to
                    // the log.
                    var details = new ErrorDetails("The operation failed unexpectedly. If the problem occurs again, please contact support.");
                    this.Log.Error(details.Message, exception);
                    return this.CreateErrorStep(details);
                }
            });
        }

        /// <summary>
        /// Creates the error step.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <returns><see cref="IWizardStep"/></returns>
        private IWizardStep CreateErrorStep(ErrorDetails error)
        {
            return this.StepFactory.CreateFailure(error);
        }
    }
}
