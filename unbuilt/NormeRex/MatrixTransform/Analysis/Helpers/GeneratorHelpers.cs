/*
 * Extension methods for report generation. One decides whether a matrix goes into tables, and the
 * other reorders a matrix dictionary so that Expression matrices come first or last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    internal static class GeneratorHelpers
    {
        /// <summary>
        /// A thumb plot pulls every matrix in, whatever its type. Without one, only the two
        /// expression types qualify.
        /// </summary>
        internal static bool IsMatrixIncludedInTables(this MatrixInfo matrixInfo, bool includeThumbPlot)
        {
            if (includeThumbPlot)
            {
                return true;
            }

            return matrixInfo.Type == Data.Xml.assayMatrixType.Expression || matrixInfo.Type == Data.Xml.assayMatrixType.ExcludedExpression;
        }


        internal static Dictionary<string, MatrixInfo> ReorderFieldDataMatrix(this Dictionary<string, MatrixInfo> includedMatrix, bool isAfter)
        {
            IEnumerable<KeyValuePair<string, MatrixInfo>> expressionMatrix = includedMatrix.Where(m => m.Value.Type == Data.Xml.assayMatrixType.Expression);
            IEnumerable<KeyValuePair<string, MatrixInfo>> notExpressionMatrix = includedMatrix.Where(m => m.Value.Type != Data.Xml.assayMatrixType.Expression);

            // Both halves come from the same dictionary and split on type, so they never share a
            // pair; Union drops nothing and ToDictionary cannot meet a duplicate key. The result
            // relies on the new dictionary enumerating in insertion order. For example, {A: Raw,
            // B: Expression} gives B then A when isAfter is false, and A then B when it is true.
            return isAfter ? notExpressionMatrix.Union(expressionMatrix).ToDictionary(pair => pair.Key, pair => pair.Value)
                           : expressionMatrix.Union(notExpressionMatrix).ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}
