/*
 * Evaluates expressions as doubles against a selected matrix and named variable values.
 */
namespace NormeRex.Data {
    public interface ISimpleEvaluator {
        void SetMatrix(int matrixIndex);
        void SetVariableValue(string variableName, double d);
        double EvaluateAsDouble(string expression);
    }
}
