/*
 * Chooses an expression for each position, configured as lists of one-based position numbers
 * paired with expression text. ApplyCustomSettings fills a map from position number to expression,
 * using the settings that ValidateSettings stored. GetExpression looks each position up in that
 * map and falls back to "x" for positions with no entry.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Types;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Transforms
{
    public sealed class ExpressionByPosition : ExpressionBasedTransformBase
    {
        /// <summary>
        /// Keys are one-based position numbers as written in the settings, not zero-based indices.
        /// </summary>
        private readonly Dictionary<int, string> _positionExpressions = new Dictionary<int, string>();

        private PositionExpressionSettingsData TransformSettings { get; set; }

        public ExpressionByPosition(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext) { }

        protected override string GetExpression(int zPositionIndex)
        {
            var currentPositionNumber = zPositionIndex + 1;

            // For example, zPositionIndex 2 looks up position number 3; if no definition names
            // position 3, the expression is "x".
            return _positionExpressions.ContainsKey(currentPositionNumber) ? _positionExpressions[currentPositionNumber] : "x";
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            if (!this.ValidateSettingsOfType<PositionExpressionSettingsData>(out errorMessage))
            {
                return false;
            }

            // May be null when Settings or its item is missing or of another type;
            // ApplyCustomSettings then does nothing.
            TransformSettings = Transform.Settings?.Item as PositionExpressionSettingsData;
            return true;
        }

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            if (TransformSettings == null)
            {
                return;
            }

            PositionExpressionSettingsDataContainer container;
            // The common container, marked by Num -1, is used only when it holds at least one
            // expression; otherwise the container numbered ZContainerIndex + 1 is used.
            if (TransformSettings.UseCommonContainer)
            {
                var commonContainer = TransformSettings.Container?.FirstOrDefault(c => c.Num == -1);
                if (commonContainer?.Expression?.Any() == true)
                {
                    ProcessDataContainer(commonContainer);
                    return;
                }
            }

            container = TransformSettings.Container?.FirstOrDefault(c => c.Num == ZContainerIndex + 1);
            ProcessDataContainer(container);
        }

        private void ProcessDataContainer(PositionExpressionSettingsDataContainer container)
        {
            // A missing container, or one without expressions, leaves the map as it was.
            if (container == null || !(container.Expression?.Any() == true))
            {
                return;
            }

            foreach (var definition in container.Expression)
            {
                // Positions is parsed as comma-separated integers. A position named in several
                // definitions keeps the last Value assigned, so Positions "1,3" with Value "x*2"
                // maps positions 1 and 3 to that expression.
                var positionIndices = CsvFormatter.ReadCsvToInts(definition.Positions);

                foreach (var positionIndex in positionIndices)
                {
                    _positionExpressions[positionIndex] = definition.Value;
                }
            }
        }
    }
}
