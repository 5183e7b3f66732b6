using System;
using System.Collections.Generic;

namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// The outcome of a plate's validation rules: the settings they came from, the sample types
    /// the rules test, how many failed, and for each replicate its rule text, its result text and
    /// whether it passed.
    /// </summary>
    internal class ValidationResults
    {
        public ValidationResults(List<int> validationTypes, PlugInSettings.Validation validationSettings, int numFailedValidations, List<Tuple<string, string, bool>> resultsList)
        {
            this.ValidationTypes = validationTypes;
            this.ValidationSettings = validationSettings;
            this.NumFailedValidations = numFailedValidations;
            this.ResultsList = resultsList;
        }

        public List<int> ValidationTypes { get; private set; }

        public PlugInSettings.Validation ValidationSettings { get; private set; }

        public int NumFailedValidations { get; private set; }

        public List<Tuple<string, string, bool>> ResultsList { get; private set; }
    }
}
