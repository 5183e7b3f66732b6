/*
 * Turns an array of class names into import targets; only ExpressionBySampleGroup entries produce
 * a target.
 */
namespace ImportWizard
{
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.Analysis.Core;

    internal static class ImportTargetFactory
    {
        public static IEnumerable<IImportTarget> CreateImportTargets(ClassName[] classNames)
        {
            var targets = new List<IImportTarget>();
            // A null or empty array gives an empty list.
            if (classNames?.Any() != true)
            {
                return targets;
            }

            var sampleIndexes =
                EnumerableExtensions.IndexesWhere(classNames, className => className == ClassName.ExpressionBySampleGroup).ToArray();
            if (sampleIndexes.Any())
            {
                // All matching indexes share a single target, so the list holds at most one entry.
                targets.Add(new SampleGroupImportTargets(sampleIndexes));
            }

            return targets;
        }
    }
}
