/*
 * Keeps a browser-style history of explorer steps: one current step plus a backward and a forward
 * stack, with subscribers told through the Navigated event after each move. NavigateTo records the
 * current step on the backward stack, unless its Id is null, and empties the forward stack. GoBack
 * and GoForward move the current step between the two stacks. Only the handler list is updated
 * with a compare-and-swap loop. ClearHistory empties both stacks and resets the current step to
 * its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;

namespace NormeRex.Desktop.Explorer.Navigation
{
    public class MExplorerNavigationService
    {
        /// <summary>
        /// Shared instance; the constructor is also public, and any other instance keeps its own
        /// separate history.
        /// </summary>
        private static readonly MExplorerNavigationService instance = new MExplorerNavigationService();

        public static MExplorerNavigationService Instance {
            get { return instance; }
        }

        public MExplorerNavigationService() { }

        /// <summary>
        /// Starts as default(StepParameters), whose Id is null, so the first NavigateTo has nothing
        /// to push.
        /// </summary>
        StepParameters currentStep;
        NavigationHandler onNavigationToDelegate;

        readonly Stack<StepParameters> backward = new Stack<StepParameters>();
        readonly Stack<StepParameters> forward = new Stack<StepParameters>();

        public StepParameters CurrentStep 
        { 
            get { return currentStep; } 
            private set { currentStep = value; }
        }

        public event NavigationHandler Navigated
        {
            add
            {
                NavigationHandler initialValue, computedValue;
                // Retries when another thread changed the handler list between the read and the
                // swap, so a concurrent add or remove is never lost.
                do
                {
                    initialValue = onNavigationToDelegate;
                    computedValue = (NavigationHandler)Delegate.Combine(initialValue, value);
                } while (Interlocked.CompareExchange(ref onNavigationToDelegate, computedValue, initialValue) != initialValue);
            }
            remove
            {
                NavigationHandler initialValue, computedValue;
                do
                {
                    initialValue = onNavigationToDelegate;
                    computedValue = (NavigationHandler)Delegate.Remove(initialValue, value);
                } while (Interlocked.CompareExchange(ref onNavigationToDelegate, computedValue, initialValue) != initialValue);
            }
        }

        void RaiseNavigationEvent(StepParameters previousStep)
        {
            if (onNavigationToDelegate != null)
            {
                // Handlers receive the step just left and the step now current.
                onNavigationToDelegate(previousStep, CurrentStep);
            }
        }

        public bool CanGoBack { get { return backward.Any(); } }
        public bool CanGoForward { get { return forward.Any(); } }

        /// <summary>
        /// Throws NavigationException when there is no backward history, so callers check CanGoBack
        /// first. With backward [A, B] and current C, the result is current B, backward [A] and
        /// forward [C].
        /// </summary>
        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new NavigationException();
            }
            var previousStep = CurrentStep;
            // Saves the step being left so that GoForward can return to it.
            forward.Push(CurrentStep);
            var nextStep = backward.Pop();
            CurrentStep = nextStep;
            RaiseNavigationEvent(previousStep);
        }

        public void GoForward()
        {
            if (!CanGoForward)
            {
                throw new NavigationException();
            }
            var previousStep = CurrentStep;
            backward.Push(CurrentStep);
            var nextStep = forward.Pop();
            CurrentStep = nextStep;
            RaiseNavigationEvent(previousStep);
        }

        public void NavigateTo(StepParameters step)
        {
            // A fresh navigation drops any forward history, as a browser does.
            forward.Clear();
            var previousStep = CurrentStep;
            // The default step, whose Id is null, is not recorded, so after startup or
            // ClearHistory the first navigation leaves CanGoBack false.
            if (CurrentStep.Id != null)
            {
                backward.Push(CurrentStep);
            }

            CurrentStep = step;
            RaiseNavigationEvent(previousStep);

            // Written after the handlers have run.
            System.Diagnostics.Trace.WriteLine(
                string.Format("Navigated from {0} (c: {1}) to {2} (c: {3})",
                    previousStep.Id,
                    previousStep.Configuration,
                    CurrentStep.Id,
                    CurrentStep.Configuration));
        }

        public void ClearHistory()
        {
            backward.Clear();
            forward.Clear();
            // No Navigated event is raised here, so subscribers are not told about the reset.
            CurrentStep = default(StepParameters);
            System.Diagnostics.Trace.WriteLine("Navigation history cleared.");
        }

    }

    /// <summary>
    /// Immutable pair of a step Id and an arbitrary configuration object passed to the step.
    /// </summary>
    public struct StepParameters
    {
        private readonly string id;
        private readonly object configuration;

        public StepParameters(string id, object configuration)
        {
            this.id = id;
            this.configuration = configuration;
        }

        public string Id { get { return id; } }
        public object Configuration { get { return configuration; } }
    }

    public class NavigationException : Exception { }
}
