/*
 * Parses one semicolon-separated settings string into an OutOfRangeSettings. A single regex
 * captures the transform index, fit method, fit expression and node in that fixed order, and any
 * trailing key=value pairs become a dictionary.
 */
using NormeRex;
using System.Linq;
using System.Text.RegularExpressions;

namespace CurveFitSupport
{
    internal class TransformParser
    {
        private const string TransformIndex = "TransformIndex";
        private const string FitMethod = "FitMethod";
        private const string FitExpression = "FitExpression";
        private const string Node = "Node";
        private const string Default = "Default";

        private const string TransformIndexPattern = @"TransformIndex=\[(?<TransformIndex>\d+)\]";
        private const string FitMethodPattern = @"FitMethod=(?<FitMethod>[\w\d\s]+)";
        private const string FitExpressionPattern = @"FitExpression=(?<FitExpression>[^\t\n;]*)";
        private const string NodePattern = @"Node=(?<Node>[\w\d\s]+)";
        private const string DefaultPattern = @"(?<Default>[^;]+=[^;]+)";

        /// <summary>
        /// The pattern is anchored only at the start, so text after the last matched pair is
        /// ignored. The four named fields must appear in this order.
        /// </summary>
        private const string ValueTransformPattern = @"^" + TransformIndexPattern + ";" + FitMethodPattern + ";" + FitExpressionPattern + ";" + NodePattern + @"(;" + DefaultPattern + @")*";

        public OutOfRangeSettings ParseTransform(string value)
        {
            var m = Regex.Match(value, ValueTransformPattern);

            // With no match this group is empty, so int.Parse throws.
            var transformIndex = int.Parse(m.Groups[TransformIndex].Value);
            var fitMethod = m.Groups[FitMethod].Value;
            var fitExpression = m.Groups[FitExpression].Value;
            var nodeGroup = m.Groups[Node];
            var nodeKey = nodeGroup == null ? string.Empty : nodeGroup.Value;
            var groups = m.Groups[Default].Captures.GetCaptures().ToArray();

            // A capture "Min=0" yields key "Min" and value "0". With "a=b=c" only "b" is kept, and
            // a repeated key makes ToDictionary throw.
            var values = groups.Select(i => i.Value.Split(new[] { '=' })).ToDictionary(i => i[0], i => i[1]);

            return new OutOfRangeSettings(transformIndex, fitMethod, fitExpression, nodeKey, values);
        }
    }
}
