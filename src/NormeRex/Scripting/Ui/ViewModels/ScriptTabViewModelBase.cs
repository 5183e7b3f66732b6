using System;
using Converters;
using GalaSoft.MvvmLight;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns;

namespace NormeRex.Scripting.Ui.ViewModels
{
    /// <summary>
    /// Represents a generic <c>ViewModelBase</c> class that includes properties and methods concerning a tab control for the script editor.
    /// </summary>
    public abstract class ScriptTabViewModelBase : ViewModelBase, AssemblyItemViewModel
    {
        private bool hasChanges;

        /// <summary>
        /// Raised when the state changes to the content of this view model.
        /// Use requery your commands to check the utility of their bound content after this event occurs.
        /// </summary>
        public event EventHandler StateChanged;
        /// <summary>
        /// Derived classes set this around programmatic content loads, so that loading is not
        /// reported as a user edit.
        /// </summary>
        protected bool _suppressStateChangedEvent;

        protected ScriptTabViewModelBase(IDependencyContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        private NormeRex.Data.Xml.Script.Script script;
        private EventType eventType;
        private EventDestinationType destinationType;
        private bool isReadOnly;
        private readonly IDependencyContainer container;

        protected NormeRex.Data.Xml.Script.Script Script
        {
            get => script;
            private set => script = value;
        }

        internal EventType EventType
        {
            get => eventType;
            private set => eventType = value;
        }

        internal EventDestinationType DestinationType
        {
            get => destinationType;
            private set => destinationType = value;
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            private set => isReadOnly = value;
        }

        protected IDependencyContainer Container => container;

        /// <summary>
        /// Gets a value whether changes are made to the buffer.
        /// </summary>
        public bool HasChanges
        {
            get => hasChanges;
            protected set
            {
                hasChanges = value;
                RaiseStateChanged();
            }
        }

        /// <summary>
        /// Raises the <c>StateChanged</c> event, which indicates a "dirty" context.
        /// </summary>
        protected virtual void RaiseStateChanged()
        {
            if(_suppressStateChangedEvent) return;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Initiates the script context with the desired content to display in the view.
        /// </summary>
        public virtual void SetContext(NormeRex.Data.Xml.Script.Script script, EventType eventType, EventDestinationType destinationType)
        {
            //  Do not configure _suppressStateChangedEvent here, as the callers are the ones who are responsible for suppressing state change events.
            EventType = eventType;
            DestinationType = destinationType;
            Script = script;
            HasChanges = false;
        }

        /// <summary>
        /// Expected to remove all content so to free any allocated memory.
        /// </summary>
        public abstract void ClearContent();

        /// <summary>
        /// When overridden in a derived class, expected to trigger a save procedure to persist the modifications made to the content of the view model. 
        /// This method is called when the user saves the document in the editor.
        /// </summary>
        public abstract bool TrySaveConfiguration(out string errorMessage);

        /// <summary>
        /// When overriden in a derived class, expected to validate the content in the view.
        /// </summary>
        /// <returns>A true/false value where true is returned whether the content is valid.</returns>
        public virtual bool Validate(out string errorMessage)
        {
            // The default accepts any content. Tabs that can hold invalid input override this.
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Explicit implementation, and the only place IsReadOnly changes. The private setter
        /// raises nothing, so PropertyChanged is raised by hand.
        /// </summary>
        void AssemblyItemViewModel.SetReadOnlyState(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            RaisePropertyChanged(nameof(IsReadOnly));
        }
    }
}
