using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Provides a way to handle contextual evaluations of expressions.
    /// </summary>
    public interface IContextualEvaluator
    {
        /// <summary>
        /// Gets the index of the current container in the Z-axis.
        /// </summary>
        int ZContainerIndex { get; }

        /// <summary>
        /// Gets the index of the current container in the U-axis.
        /// </summary>
        int UContainerIndex { get; }

        /// <summary>
        /// Gets the index of the current matrix in the Z-axis.
        /// </summary>
        int ZMatrixIndex { get; }

        /// <summary>
        /// Gets the index of the current matrix in the U-axis.
        /// </summary>
        int UMatrixIndex { get; }

        /// <summary>
        /// Gets a value indicating whether the field is numeric.
        /// </summary>
        bool IsFieldNumeric { get; }

        /// <summary>
        /// Gets the currently tracked index for the Z-axis container or matrix. By default, it has a value of -1.
        /// </summary>
        int ZPositionIndex { get; }

        /// <summary>
        /// Gets the currently tracked index for the U-axis container or matrix. By default, it has a value of -1.
        /// </summary>
        int UPositionIndex { get; }

        /// <summary>
        /// Gets the variables of the context. These variables can be used along with the default ones.
        /// </summary>
        IReadOnlyCollection<EvaluatorVariable> Variables { get; }

        /// <summary>
        /// Gets the layout that corresponds to the data being processed.
        /// </summary>
        Data.Layout.LayoutDetails.Layout Layout { get; }

        /// <summary>
        /// Gets the data of the protocol.
        /// </summary>
        Containers<double> Pmc { get; }

        /// <summary>
        /// Gets the field data of the protocol.
        /// </summary>
        FieldContainers FieldContainers { get; }

        /// <summary>
        /// Gets the supported measurements of the protocol.
        /// </summary>
        SupportedMeasurements SupportedMeasurements { get; }

        /// <summary>
        /// Tracks the specified index for the Z-axis container or matrix.
        /// </summary>
        /// <param name="zContainerIndex">The index of the container to use in the Z-axis. -1 for none (it generates all containers).</param>
        /// <returns>A context evaluator with the desired tracking.</returns>
        IContextualEvaluator ForContainer(int zContainerIndex);

        /// <summary>
        /// Tracks all of the indexes.
        /// </summary>
        /// <returns>A context evaluator with all of the indexes.</returns>
        IContextualEvaluator ForAllContainers();

        /// <summary>
        /// Sets the specified Z-axis index as a matrix.
        /// </summary>
        /// <param name="zMatrixIndex">The matrix Z-axis index.</param>
        /// <param name="fieldType">Determines the matrix field type.</param>
        /// <returns>A context evaluator with the desired tracking.</returns>
        IContextualEvaluator ForMatrix(int zMatrixIndex, MatrixFieldType fieldType = MatrixFieldType.NotDefined);

        /// <summary>
        /// Tracks the specified index for the Z-axis container or matrix.
        /// </summary>
        /// <param name="zPositionIndex">The index to use in the Z-axis. -1 for none (it does not generate positions).</param>
        /// <returns>A context evaluator with the desired tracking.</returns>
        IContextualEvaluator ForPosition(int zPositionIndex);

        /// <summary>
        /// Adds a variable to the evaluation context.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The value of the variable.</param>
        /// <param name="isFlagged">Whether the variable has an assigned flag value.</param>
        /// <returns>The evaluator with the new variable.</returns>
        IContextualEvaluator WithVar(string name, double value, bool isFlagged = false);

        /// <summary>
        /// Adds a variable to the evaluation context.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="variable">The variable.</param>
        /// <returns>The evaluator with the new variable.</returns>
        IContextualEvaluator WithVar(string name, Variable variable);

        /// <summary>
        /// Adds multiple variables to the evaluation context.
        /// </summary>
        /// <param name="variables">Name-value collection with the variables.</param>
        /// <returns>The evaluator with the new variable.</returns>
        IContextualEvaluator WithVars(IEnumerable<KeyValuePair<string, double>> variables);

        /// <summary>
        /// Adds multiple variables to the evaluation context.
        /// </summary>
        /// <param name="variables">Name-variable collection with the variables.</param>
        /// <returns>The evaluator with the new variable.</returns>
        IContextualEvaluator WithVars(IEnumerable<KeyValuePair<string, Variable>> variables);

        /// <summary>
        /// Tries to evaluate the specified expression. If the expression contains only a sample group for a current
        /// container, it will calculate the average value of the specified group.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="result">If the operation was successful, the result of the evaluation.</param>
        /// <returns>True if the expression was successfully evaluated, false otherwise.</returns>
        bool TryEvalSampleGroup(string expression, out double result);

        /// <summary>
        /// Tries to evaluate the specified expression in the current culture.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="result">If the operation was successful, the result of the evaluation.</param>
        /// <returns>Null if the expression was successfully evaluated, the error message otherwise.</returns>
        string TryEvaluateInCurrentCulture(string expression, out double result);

        /// <summary>
        /// Tries to evaluate the specified expression in the invariant culture.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="result">If the operation was successful, the result of the evaluation.</param>
        /// <returns>Null if the expression was successfully evaluated, the error message otherwise.</returns>
        string Evaluate(string expression, out double result);

        /// <summary>
        /// Tries to evaluate the specified expression in the invariant culture.
        /// </summary>
        /// <param name="expandedExpression">The expression to evaluate.</param>
        /// <param name="result">If the operation was successful, the result of the evaluation.</param>
        /// <returns>Null if the expression was successfully evaluated, the error message otherwise.</returns>
        string Evaluate(IExpandedExpression expandedExpression, out double result);

        /// <summary>
        /// Tries to evaluate the specified expression in the invariant culture as string. It returns an error message if the expression cannot be evaluated.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="result">If the operation was successful, the result of the evaluation.</param>
        /// <returns>True if the expression was successfully evaluated, false otherwise.</returns>
        bool TryEvaluateAsString(string expression, out string result);

        /// <summary>
        /// Expands an expression by replacing all variables and layout expressions with its values.
        /// </summary>
        /// <param name="expression">The expression to expand.</param>
        /// <returns>The expanded expression.</returns>
        IExpandedExpression ExpandExpression(string expression);

        /// <summary>
        /// Expands an expression by replacing all variables and layout expressions with its values, and instead of
        /// evaluating it, it returns the resulting expression.
        /// </summary>
        /// <param name="expression">The expression to expand.</param>
        /// <returns>The evaluated expression.</returns>
        string ExpandLayoutExpressions(string expression);
    }
}
