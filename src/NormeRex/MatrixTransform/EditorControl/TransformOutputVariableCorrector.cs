/*
 * Renumbers transform output references of the form tovN. inside stored expressions after a
 * transform is inserted into or removed from the transform list. Correct passes the change
 * position to CorrectExpressionsTov, which gathers the expressions from evaluation tables,
 * validation conditions, curve overlay reports and transform settings. It hands each group to
 * CheckAndReplaceExpression. That method rewrites, in place, each reference whose number is above
 * the change position, shifting it up by one for an insert or down by one for a removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal partial class TransformOutputVariableCorrector
    {
        public TransformOutputVariableCorrector(MatrixTransformAnalysis mtaModel)
        {
            if (mtaModel == null)
            {
                throw new ArgumentNullException(nameof(mtaModel));
            }
            this.MtaModel = mtaModel;
        }

        private MatrixTransformAnalysis MtaModel { get; }

        public void Correct(int fromIndex, bool transformAdded)
        {
            // An index equal to the transform count means no transform follows the change point,
            // so there is nothing to shift.
            if (fromIndex == this.MtaModel.Transforms.Transform.Length)
            {
                return;
            }
            this.CorrectExpressionsTov(fromIndex, transformAdded);
        }

        private void CorrectExpressionsTov(int startIndex, bool transformAdded)
        {
            var evaluations = this.MtaModel.EvaluationTables?.SelectMany(e => e?.Evaluation);
            this.CheckAndReplaceExpression(evaluations, startIndex, transformAdded);

            var conditions = this.MtaModel.ValidationTables?.SelectMany(e => e?.Condition);
            this.CheckAndReplaceExpression(conditions, startIndex, transformAdded);

            var overlays = this.MtaModel.Report?.Items?.OfType<CurveOverlayReport>().ToArray();
            if (overlays != null)
            {
                if (overlays.Any())
                {
                    this.CheckAndReplaceExpression(overlays.SelectMany(e => e.Curves.Where(c => c.Evaluations != null).SelectMany(c => c.Evaluations)), startIndex, transformAdded);
                    this.CheckAndReplaceExpression(overlays.Where(e => e.Evaluations != null).SelectMany(e => e.Evaluations), startIndex, transformAdded);
                }
            }

            var expressions = this.MtaModel.Transforms.Transform?.Where((Transform t) => HasHasExpression(t)).Select((Transform t) => t.Settings.Item).OfType<IHasExpression>();
            this.CheckAndReplaceExpression(expressions, startIndex, transformAdded);
        }

        /// <param name="insertedIndex">0-based index where the insert has been done</param>
        private void CheckAndReplaceExpression(IEnumerable<IHasExpression> expressions, int insertedIndex, bool transformAdded)
        {
            if (expressions == null || !expressions.Any())
            {
                return;
            }
            var regex = new Regex(@"tov(\d+)\.", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            foreach (var expression in expressions.Where(e => !string.IsNullOrEmpty(e?.Expression) && regex.IsMatch(e.Expression)))
            {
                var matches = regex.Matches(expression.Expression);
                if (matches.Count < 1)
                {
                    continue;
                }
                var offset = 0;
                foreach (Match match in matches)
                {
                    if (!match.Success)
                    {
                        continue;
                    }
                    // Only numbers strictly greater than insertedIndex move: with insertedIndex 3,
                    // tov3. stays, and tov4. becomes tov5. on insert or tov3. on removal.
                    if (int.TryParse(match.Groups[1].Value, out int index) && index > insertedIndex)
                    {
                        var newIndex = transformAdded ? index + 1 : index - 1;
                        // The prefix is written in lower case, even where the matched text used
                        // other casing.
                        var replacement = string.Format("{0}{1}.", "tov", newIndex);
                        // The matches were found on the unmodified text, so offset adds the length
                        // change from earlier replacements: in "tov9.x + tov12.y" with an insert
                        // at 3, tov9. becomes tov10., offset becomes 1, and the second match is
                        // replaced at position 10 instead of 9.
                        expression.Expression = regex.Replace(expression.Expression, replacement, 1, match.Index + offset);
                        offset += replacement.Length - match.Length;
                    }
                }
            }
        }
    }
}
