/*
 * Bundles a map from integer keys to sample type names with a list of sample names, rejecting null
 * for either at construction and exposing both as they are through getter-only properties.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.TransformDescriptionHelper
{
    public class DescriptionContext
    {
        private readonly Dictionary<int, string> _sampleTypeNames;
        private readonly IReadOnlyList<string> _variableNames;

        public DescriptionContext(
            Dictionary<int, string> sampleTypesInfo,
            IReadOnlyList<string> sampleNames)
        {
            // Both arguments are stored by reference, so later changes the caller makes to the
            // dictionary show through SampleTypesInfo.
            _sampleTypeNames = sampleTypesInfo ?? throw new ArgumentNullException(nameof(sampleTypesInfo));
            _variableNames = sampleNames ?? throw new ArgumentNullException(nameof(sampleNames));
        }

        public Dictionary<int, string> SampleTypesInfo => _sampleTypeNames;
        public IReadOnlyList<string> SampleNames => _variableNames;
    }
}
