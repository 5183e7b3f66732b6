using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Layout;
using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Turns the expressions of an expression-by-sample-group transform into one value a sample group of the layout
    /// and back. The groups are those of the given sample types (a CSV list of type ids; null: the used types of the
    /// layout) on the given number of containers, named as the transform looks them up (type name and group number,
    /// counted across the containers), each type's groups in order, every name once.
    /// </summary>
    public class EBSGSerializer
    {
        /// <summary>
        /// The expression of a group that has none, as the transform runs it: the value unchanged.
        /// </summary>
        private const string DefaultExpression = "x";

        private readonly List<string> _sampleNames = new List<string>();
        private readonly List<string> _sampleColors = new List<string>();

        public EBSGSerializer(LayoutDetails.Layout layout, int containerCount, string types)
        {
            // Without a layout there are no groups.
            if (layout == null)
            {
                return;
            }

            // Type ids the layout does not define have no groups to name.
            foreach (var typeId in layout.ResolveSampleTypes(types).Where(layout.Types.ContainsKey))
            {
                _typeIds.Add(typeId);
                for (var zContainer = 0; zContainer < containerCount; zContainer++)
                {
                    foreach (var sample in layout.GetCorrespondingContainer(zContainer).GetOrderedUniqueSamples(typeId))
                    {
                        // Calibrator groups keep their name on every container: they are listed once.
                        var name = layout.GetAbsoluteSampleName(zContainer, sample);
                        if (_sampleNames.Contains(name))
                        {
                            continue;
                        }

                        _sampleNames.Add(name);
                        _sampleColors.Add(layout.GetSampleColor(sample));
                    }
                }
            }
        }

        /// <summary>
        /// The names of the sample groups, one a row of the table.
        /// </summary>
        public IReadOnlyList<string> SampleNames => _sampleNames;

        /// <summary>
        /// The colour of each group's sample type, in the order of the names.
        /// </summary>
        public IReadOnlyList<string> SampleColors => _sampleColors;

        /// <summary>
        /// One expression a group, the groups' values in the order of the names; values past the last name are dropped.
        /// </summary>
        public TransformSettingsExpressionBySampleGroupExpression[] Serialize(string[] values)
        {
            return SampleNames.Zip(values, (name, value) => new TransformSettingsExpressionBySampleGroupExpression
            {
                SampleGroup = name,
                Value = value
            }).ToArray();
        }

        /// <summary>
        /// The expression of each group, in the order of the names, read as the transform reads them: an expression's
        /// sample group is a CSV list of names, an empty value is passed over, a later expression for a name wins and a
        /// group with none gets "x".
        /// </summary>
        public string[] Deserialize(TransformSettingsExpressionBySampleGroupExpression[] expressions)
        {
            var expressionsByName = new Dictionary<string, string>();
            foreach (var expression in expressions ?? Array.Empty<TransformSettingsExpressionBySampleGroupExpression>())
            {
                if (string.IsNullOrEmpty(expression.Value))
                {
                    continue;
                }

                foreach (var name in CsvFormatter.ReadCsvToStrings(expression.SampleGroup))
                {
                    expressionsByName[name] = expression.Value;
                }
            }

            return SampleNames.Select(name => expressionsByName.TryGetValue(name, out var value) ? value : DefaultExpression).ToArray();
        }

        private readonly List<int> _typeIds = new List<int>();

        /// <summary>
        /// The ids of the sample types whose groups are named (those given, or the layout's used types, that the layout
        /// defines), in order.
        /// </summary>
        public IReadOnlyList<int> TypeIds => _typeIds;
    }
}
