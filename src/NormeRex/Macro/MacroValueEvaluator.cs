namespace NormeRex.Macro
{
    /// <summary>
    /// Evaluates a macro to a value.
    /// </summary>
    /// <param name="macro">The macro to evaluate.</param>
    /// <returns>A value.</returns>
    public delegate string MacroValueEvaluator(IMacro macro);
}
