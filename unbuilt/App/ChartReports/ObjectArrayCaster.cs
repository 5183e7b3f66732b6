/*
 * Casts an object to an EvaluationResult array, yielding null when the type does not match.
 */
namespace App.ChartReports
{
    sealed class ObjectArrayCaster
    {
        internal static EvaluationResult[] CastToArray(object value) => value as EvaluationResult[];
    }
}
