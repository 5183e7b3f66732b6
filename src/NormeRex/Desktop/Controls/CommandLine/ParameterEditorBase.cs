/*
 * Common base for the per-option editors of the command-line launch parameters. Each editor holds
 * one AnalysisLaunchParameters instance, exposes IsIncluded, IsEnabled and IsAvailable for
 * binding, and reports edits through the ParametersUpdated event. A change of IsIncluded first
 * lets the derived class write it into the parameters and then raises the event, so listeners see
 * the parameters already updated.
 */
using System;
using System.Threading;

using NormeRex.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Represents the base class for view model of <see cref="AnalysisCommandLineParameterEditorView"/>.
    /// </summary>
    public abstract class ParameterEditorBase : DataValidationViewModel
    {
        private readonly AnalysisLaunchParameters _parameters;
        private Action _parametersUpdated;
        protected bool _isEnabled;
        /// <summary>
        /// Protected so that derived constructors can set the initial state without running
        /// OnIsIncludedChanged or raising ParametersUpdated.
        /// </summary>
        protected bool _isIncluded;
        protected abstract void OnIsIncludedChanged();
        protected bool _isAvailable = true;

        protected ParameterEditorBase(IDependencyContainer container, AnalysisLaunchParameters parameters)
            : base(container)
        {
            if (parameters is null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            this._parameters = parameters;
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        protected IFileDialog FileDialog => this.Container.Resolve<IFileDialog>();
        protected IAssayData AssayData => this.Container.Resolve<IAssayData>();
        protected IMainWindow MainWindow => this.Container.Resolve<IMainWindow>();
        protected AnalysisLaunchParameters Parameters => this._parameters;

        /// <summary>
        /// Notifies the subscriber of any update in parameters.
        /// </summary>
        public event Action ParametersUpdated
        {
            add
            {
                // Lock-free subscription: combine with the delegate last read and publish the
                // result only if the field still holds that delegate. Otherwise CompareExchange
                // returns the newer value and the loop retries, so concurrent adds or removes are
                // not lost.
                Action current = this._parametersUpdated;
                Action updated;
                do
                {
                    updated = (Action)Delegate.Combine(current, value);
                }
                while (!ReferenceEquals(
                    objA: current,
                    objB: current = Interlocked.CompareExchange(
                        ref this._parametersUpdated,
                        updated,
                        current)));
            }

            remove
            {
                Action current = this._parametersUpdated;
                Action updated;
                do
                {
                    updated = (Action)Delegate.Remove(current, value);
                }
                while (!ReferenceEquals(
                    objA: current,
                    objB: current = Interlocked.CompareExchange(
                        ref this._parametersUpdated,
                        updated,
                        current)));
            }
        }

        /// <summary>
        /// With no subscribers the field is null and nothing is invoked.
        /// </summary>
        protected void RaiseParametersUpdated() => this._parametersUpdated?.Invoke();

        public bool IsAvailable { get => this._isAvailable; set => this.Set(ref this._isAvailable, value); }

        public bool IsEnabled
        {
            get => this._isEnabled;
            set => this.Set(ref this._isEnabled, value);
        }

        public bool IsIncluded
        {
            get => this._isIncluded;
            set
            {
                // Set returns false for an unchanged value, so assigning the same state again
                // writes nothing and raises no event.
                if (!this.Set(ref this._isIncluded, value))
                {
                    return;
                }

                this.OnIsIncludedChanged();
                this.RaiseParametersUpdated();
            }
        }

        /// <summary>
        /// Does nothing by default; derived editors override it to re-derive their state from the
        /// current parameters.
        /// </summary>
        public virtual void Update()
        {
        }
    }
}
