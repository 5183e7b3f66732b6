namespace ImportWizard
{
    using System;

    using GalaSoft.MvvmLight;

    /// <summary>
    /// Manages a disposable view-model, a <see cref="ViewModelBase"/> with a <see cref="string"/> name.
    /// </summary>
    internal abstract class DisposableViewModel : GalaSoft.MvvmLight.ViewModelBase, IDisposable
    {
        /// <summary>
        /// The finalizer path ignores this flag, so Cleanup must tolerate running on an object
        /// never disposed.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Occurs when <see cref="RaiseChanged"/> is invoked.
        /// </summary>
        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableViewModel"/> class.
        /// </summary>
        /// <param name="name">
        /// Denotes the name of this view-model.
        /// </param>
        protected DisposableViewModel(string name) => this.Name = name;

        /// <summary>
        /// Gets or sets the name of this view-model.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Raises the event, <see cref="Changed"/>.
        /// </summary>
        protected void RaiseChanged() => this.Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Destroy the object.
        /// </summary>
        ~DisposableViewModel() => this.Cleanup();

        /// <summary>
        /// Releases the state held by the view-model.
        /// </summary>
        /// <remarks>
        /// It is invoked by: 1) the dispose method, <see cref="Dispose"/>, and 2) the destructor.
        /// </remarks>
        protected abstract void Cleanup();

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // Dispose may be called more than once; only the first call runs Cleanup.
            if (this.isDisposed)
            {
                return;
            }

            // Suppressing finalization first keeps the finalizer from running Cleanup a second
            // time after an explicit dispose.
            GC.SuppressFinalize(this);
            this.Cleanup();
            // The flag is set only after Cleanup returns, so if Cleanup throws, a later Dispose
            // calls it again.
            this.isDisposed = true;
        }
    }
}
