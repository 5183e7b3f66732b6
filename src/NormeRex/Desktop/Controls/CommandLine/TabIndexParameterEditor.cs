using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Adds an editor experience for changing the default tab the NormeRex analysis application
    /// will launch with.
    /// </summary>
    public class TabIndexParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">The dependency injection container (cannot be null).</param>
        /// <param name="parameters">The parameters object to modify (cannot be null).</param>
        public TabIndexParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) : 
            base(container, parameters)
        {
            // Choosing a start tab is offered only when the launch is not calculating.
            IsEnabled = !Parameters.Calculate;
            // Fields are set directly so construction does not write back to Parameters.
            _isIncluded = !Parameters.Calculate && parameters.InitialTab.HasValue;
            // A null InitialTab leaves the text empty, which the first rule rejects once the
            // option is checked.
            _tabIndex = parameters.InitialTab.HasValue ? parameters.InitialTab.Value.ToString() : null;

            // add validation
            AddRule(() => TabIndex,
                new ValidationRule(() => !IsIncluded || !string.IsNullOrEmpty(TabIndex),
                    () => "* Please specify index of the default selected tab."),
                new ValidationRule(() => !IsIncluded || CheckTabIndex(out int index) && index >= 0,
                    () => "* Please specify non-negative number for tab index."));
        }

        /// <summary>
        /// The index of the tab selected when the application launches.
        /// </summary>
        public string TabIndex 
        { 
            // The index is held as text so invalid input can be shown and validated instead of
            // being lost.
            get => _tabIndex; 
            set 
            { 
                // Unchanged text returns early without touching Parameters.
                if (!Set(ref _tabIndex, value))
                    return;

                // change the initial tab that we will launch with
                Parameters.InitialTab = TabIndexAsInt;

                // notify plug ins we changed
                RaiseParametersUpdated();
            }
        }

        /// <summary>
        /// Invoked when the IsIncluded value has changed (false to true or true to false). This method
        /// is intended to be overridden for special UI scenarios (such as rule dependency reset etc). If
        /// this method is overridden then the base class functionality should be called FIRST. If this
        /// method is not called then UI will not respond to the change (if ever applicable at all).
        /// </summary>
        protected override void OnIsIncludedChanged()
        {
            // Unchecking clears InitialTab; checking restores it from the text or keeps the prior
            // value when the text does not parse.
            Parameters.InitialTab = IsIncluded ? TabIndexAsInt : null;
            RaisePropertyChanged(nameof(TabIndex));
        }

        /// <summary>
        /// Updates internal state with regards to the enablement of editor controls
        /// (ex., UI that is shown based off of certain initialization framework properties).
        /// </summary>
        public override void Update()
        {
            // Calculate may change after construction, so enablement is recomputed here and
            // inclusion is dropped when calculating.
            IsEnabled = !Parameters.Calculate;

            // always uncheck the input if this is being shown because the application was launched with calc enabled
            if (Parameters.Calculate)
                IsIncluded = false;
        }

        /// <summary>
        /// Gets the tab index value as an integer value.
        /// </summary>
        private int? TabIndexAsInt => CheckTabIndex(out int value) ? value : Parameters.InitialTab;

        /// <summary>
        /// Parses the tab index in this class as a string and indicates TRUE if the parse was successful
        /// or FALSE if the parse was not successful.
        /// </summary>
        /// <param name="value">The value parsed (if success) or default (if unsuccessful).</param>
        /// <returns>True if parsed, false if failed.</returns>
        private bool CheckTabIndex(out int value) => int.TryParse(TabIndex, out value);

        // tab index
        private string _tabIndex;
    }
}
